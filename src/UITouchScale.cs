/*
 * Adds press feedback to a UI element. On pointer down, if the target's Button or Toggle is
 * interactable and enabled, it fires onTouchDown and plays a squash-and-stretch or plain pulse
 * tween on the target. A click fires onTouchClick. downPlaySound decides whether the click sound
 * plays on press or on click, never both.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using static GalneTor.GameKit;
[DisallowMultipleComponent]
public class UITouchScale :MonoBehaviour,IPointerDownHandler,IPointerClickHandler {
    public Transform target;
    public float changeScale = 0.14f;
    public float during = 0.5f;
    public bool onlyScale= false;
    public bool animable = true;
    /// <summary>
    /// The tween settles on this x and y with z set to 1.
    /// </summary>
    public Vector3 baseScale = Vector3.one;
    private Button m_btn;
    private Toggle m_Toggle;
    public UnityEngine.Events.UnityEvent onTouchDown;
    public UnityEngine.Events.UnityEvent onTouchClick;
    public string clickSound = "UI/button_common";
    public bool downPlaySound;
    // Use this for initialization
    void Start () {
        if (!target)
        {
            target = transform;
        }
        // Looked up on the target, not necessarily on this object, so the gate follows the element
        // being animated.
        m_btn = target.GetComponent<Button>();
        m_Toggle = target.GetComponent<Toggle>();
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if (CheckEnable())
        {
            onTouchDown.Invoke();
            if (animable)
            {
                Anim();
            }
            if (downPlaySound && !string.IsNullOrEmpty(clickSound))
            {
                AudioManager.Instance.PlaySoundEffect(clickSound);
            }
        }
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (CheckEnable())
        {
            if (!downPlaySound && !string.IsNullOrEmpty(clickSound))
            {
                AudioManager.Instance.PlaySoundEffect(clickSound);
            }
            onTouchClick.Invoke();
        }
    }

    /// <summary>
    /// Only the components found in Start are checked; with neither present, the result rests on
    /// this component being enabled.
    /// </summary>
    bool CheckEnable()
    {
        if (!enabled)
        {
            return false;
        }
        if (m_Toggle != null)
        {
            if (!m_Toggle.IsInteractable() || !m_Toggle.enabled)
            {
                return false;
            }
        }
        if (m_btn != null)
        {
            if (!m_btn.IsInteractable() || !m_btn.enabled)
            {
                return false;
            }
        }
        return true;
    }

    public void Anim()
    {
        if (onlyScale)
        {
            // Plain pulse: grows by changeScale as a fraction, e.g. 1 to 1.14, over half of
            // during, then returns over the other half.
            Sequence scaleSequence = DOTween.Sequence();
            scaleSequence.Append(target.DOScale(baseScale * (1f + changeScale), during / 2f));
            scaleSequence.Append(target.DOScale(new Vector3(baseScale.x, baseScale.y, 1f), during / 2f));
            scaleSequence.Play();
        }
        else
        {
            Sequence scaleSequence = DOTween.Sequence();
            // When x and y share a sign, the target first widens while flattening, then narrows
            // while stretching; with base 1 and change 0.14 that is 1.14 x 0.86, then 0.86 x 1.14.
            // Mirrored bases shrink both axes and then grow them instead.
            if (baseScale.x * baseScale.y > 0f)
            {
                scaleSequence.Append(target.DOScale(new Vector3(baseScale.x + changeScale, baseScale.y - changeScale, 1f), during / 4f));
                scaleSequence.Append(target.DOScale(new Vector3(baseScale.x - changeScale, baseScale.y + changeScale, 1f), during / 4f));
            }
            else
            {
                scaleSequence.Append(target.DOScale(new Vector3(baseScale.x - changeScale, baseScale.y - changeScale, 1f), during / 4f));
                scaleSequence.Append(target.DOScale(new Vector3(baseScale.x + changeScale, baseScale.y + changeScale, 1f), during / 4f));
            }
            // Two quarter steps plus a third make 5/6 of during, about 0.42 seconds at 0.5.
            scaleSequence.Append(target.DOScale(new Vector3(baseScale.x, baseScale.y, 1f), during / 3f));
            scaleSequence.Play();
        }
    }
}
