/*
 * Turns a button into a step scroller for a ScrollRect. Start wires up the click. Each click plays
 * the button sound and tweens the scroll's normalized position one tenth of its range toward the
 * chosen direction over 0.4s.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class ScrollButtonController : MonoBehaviour
{
    public enum Direction { LeftBtn, RightBtn, TopBtn, DownBtn}
    public ScrollRect scrollRect;
    public Direction direction;

    private void Start()
    {
        GetComponent<Button>().onClick.AddListener(OnClickBtn);
    }

    private void OnClickBtn()
    {
        AudioManager.Instance.PlaySoundEffect("UI/button_common");

        // Nothing scrolls when no ScrollRect is assigned or it is disabled, though the click sound
        // still plays.
        if (scrollRect && scrollRect.enabled)
        {
            if (direction == Direction.LeftBtn)
            {
                // Each step starts from the current position, even in the middle of a tween, and
                // is skipped only at the very end: from 0.35 a left click goes to 0.25.
                if (scrollRect.horizontalNormalizedPosition > 0)
                {
                    scrollRect.DOHorizontalNormalizedPos(scrollRect.horizontalNormalizedPosition - 0.1f, .4f);
                }
            }
            else if (direction == Direction.RightBtn)
            {
                if (scrollRect.horizontalNormalizedPosition < 1)
                {
                    scrollRect.DOHorizontalNormalizedPos(scrollRect.horizontalNormalizedPosition + 0.1f, .4f);
                }
            }
            else if (direction == Direction.TopBtn)
            {
                // Vertical 1 is the top and 0 the bottom.
                if (scrollRect.verticalNormalizedPosition < 1)
                {
                    scrollRect.DOVerticalNormalizedPos(scrollRect.verticalNormalizedPosition + 0.1f, .4f);
                }
            }
            else if (direction == Direction.DownBtn)
            {
                if (scrollRect.verticalNormalizedPosition > 0)
                {
                    scrollRect.DOVerticalNormalizedPos(scrollRect.verticalNormalizedPosition - 0.1f, .4f);
                }
            }
        }
    }
}
