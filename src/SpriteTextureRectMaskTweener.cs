/*
 * Animates the maskSize of a SpriteTextureRectMask from its value at play time to targetRect
 * through DOTween getter and setter delegates, and invokes OnComplete when the tween ends. If no
 * mask is assigned, Start takes the one on this GameObject. The second play overload replaces the
 * duration and ease but keeps tweenDelay.
 */
using UnityEngine;
using UnityEngine.Events;
using DG.Tweening;

public class SpriteTextureRectMaskTweener : MonoBehaviour {
    public Rect targetRect;
    public float tweenTime = 1;
    public float tweenDelay;

    public UnityEvent OnComplete = new UnityEvent();

    public SpriteTextureRectMask mask;

    void Start()
    {
        if (mask == null)
            mask = GetComponent<SpriteTextureRectMask>();
    }

    public void play()
    {
        DOTween.To(getMaskRect, setMaskRect, targetRect, tweenTime).SetDelay(tweenDelay).SetEase(Ease.Linear).OnComplete(() =>
        {
            OnComplete.Invoke();
        });
    }

     public void play(float time , Ease e = Ease.Linear)
    {
        DOTween.To(getMaskRect, setMaskRect, targetRect, time).SetDelay(tweenDelay).SetEase(e).OnComplete(() =>
        {
            OnComplete.Invoke();
        });
    }


    Rect getMaskRect()
    {
        return mask.maskSize;
    }

    void setMaskRect(Rect rect)
    {
        mask.maskSize = rect;
    }
}
