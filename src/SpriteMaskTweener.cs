/*
 * Tweens the maskSize rectangle of a mask from its current value to targetRect with DOTween, then
 * raises OnComplete. Start falls back to the SpriteMask on the same GameObject when none is
 * assigned. play uses tweenTime with a linear ease, and play(time, e) overrides both while still
 * applying tweenDelay.
 */
using UnityEngine;
using UnityEngine.Events;
using DG.Tweening;

public class SpriteMaskTweener : MonoBehaviour {
    public Rect targetRect;
    public float tweenTime = 1;
    public float tweenDelay;

    public UnityEvent OnComplete = new UnityEvent();
    public SpriteMask mask;

    void Start()
    {
        if (mask == null)
            mask = GetComponent<SpriteMask>();
    }

    public void play()
    {
        DOTween.To(getMaskRect , setMaskRect , targetRect , tweenTime).SetDelay(tweenDelay).SetEase(Ease.Linear).OnComplete(() =>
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
