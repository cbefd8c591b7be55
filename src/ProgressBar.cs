/*
 * Drives a bar from one 0–1 value: setting progress moves bar to 335 times it, tweens probar's
 * width, and restarts the lights sweep from -270 to 270 once it has reached the right end.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using DG.Tweening;

public class ProgressBar : MonoBehaviour 
{
    public RectTransform bar;
    public RectTransform lights;
    public RectTransform probar;

    private float m_Progress;
    private const float Light_POS = 270f;
    private const float BAR_POS = 335f;
    private const float MIN_Pro = 30f;
    private const float MAX_pro = 367f;

    public float progress
    {
        set
        {
            m_Progress = value;
            m_Progress = Mathf.Clamp01(m_Progress);

            if (lights.anchoredPosition.x >= Light_POS - 1f)
            {
                lights.DOKill();
                lights.anchoredPosition = new Vector2(-Light_POS, lights.anchoredPosition.y);
                lights.DOAnchorPosX(Light_POS, 0.5f).SetDelay(1f);
            }

            bar.DOKill();
            bar.DOAnchorPosX(BAR_POS * m_Progress, 0.15f);

            // Width is 367 × p plus 15 until it passes half of 367, then without the 15, clamped
            // to 30–367: p = 0.2 gives 88.4, p = 0.6 gives 220.2, p = 0 gives 30.
            float width = MAX_pro * m_Progress + 15f;
            if (width > MAX_pro / 2f)
            {
                width -= 15f;
            }

            Vector2 size = new Vector2(Mathf.Clamp(width, MIN_Pro, MAX_pro), probar.sizeDelta.y);
            probar.DOSizeDelta(size, 0.15f);
        }
        get
        { 
            return m_Progress; 
        }
    }
}
