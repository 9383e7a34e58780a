/*
 * Drives an animated progress bar from a 0 to 1 value. Each set of progress clamps the value,
 * restarts the light sweep if it has reached its end, slides bar and tweens the width of probar.
 */
using UnityEngine;
using DG.Tweening;

public class ProgressBar : MonoBehaviour
{
    public RectTransform bar;
    public RectTransform lights;
    public RectTransform probar;

    const float Light_POS = 270;
    const float BAR_POS = 335;
    const float MIN_Pro = 30;
    const float MAX_pro = 367;

    float m_Progress = 0;
    public float progress
    {
        get { return m_Progress; }
        set
        {
            m_Progress = value;
            m_Progress = Mathf.Clamp01(m_Progress);

            // The sweep restarts only once the lights have reached x 269 or more; a sweep still in
            // flight is left running.
            if (lights.anchoredPosition.x>= Light_POS -1)
            {
                lights.DOKill();
                lights.anchoredPosition = new Vector2(-Light_POS, lights.anchoredPosition.y);
                lights.DOAnchorPosX(Light_POS, 0.5f).SetDelay(1f);
            }

            bar.DOKill();
            bar.DOAnchorPosX(BAR_POS * m_Progress, 0.15f);

            // Example: 0.1 gives 51.7. 0.6 gives 235.2, which is above 183.5, so 15 comes back off
            // for 220.2. 0 gives 15, which the clamp raises to 30.
            float addPos = MAX_pro * m_Progress + 15;
            if (addPos > MAX_pro / 2)
            {
                addPos -= 15;
            }

            Vector2 v2 = new Vector2( Mathf.Clamp(addPos, MIN_Pro, MAX_pro)
                                    , probar.sizeDelta.y);
            probar.DOSizeDelta(v2, 0.15f);
        }
    }
}
