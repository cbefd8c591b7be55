using UnityEngine;
using UnityEngine.EventSystems;
using DG.Tweening;

public class LogoController : MonoBehaviour, IPointerClickHandler
{
    private float m_scale;
    // Use this for initialization
    void Start()
    {
        m_scale = 1f;
    }

    //IPointerClickHandler
    public void OnPointerClick(PointerEventData eventData)
    {
        // The event system skips disabled behaviours, so further clicks are ignored until the
        // wobble ends.
        enabled = false;
        
        Sequence seq = DOTween.Sequence();
        // Squash to +0.05/−0.05, stretch the other way, then settle back to m_scale, 0.5 s in total.
        seq.Append(transform.DOScale(new Vector3(m_scale + 0.05f, m_scale - 0.05f, 1f), 0.15f));
        seq.Append(transform.DOScale(new Vector3(m_scale - 0.05f, m_scale + 0.05f, 1f), 0.2f));
        seq.Append(transform.DOScale(new Vector3(m_scale, m_scale, 1f), 0.15f));

        seq.Play();
        seq.OnComplete(() =>
        {
            enabled = true;
        });

        AudioManager.Instance.PlaySoundEffect("button", 1f);
    }
}
