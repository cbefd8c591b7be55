/*
 * Gives its transform a squash-and-stretch pulse. BeginShake arms a countdown of `time` seconds in
 * Update. Each time it expires, the countdown restarts and Shake plays again, until StopShake
 * disarms it and kills tweens on the transform. Shake can also be called directly with a callback.
 */
using UnityEngine;
using DG.Tweening;
using System;

/// <summary>
///     摇晃效果
/// </summary>
public class ShakeEvent : MonoBehaviour
{
    /// <summary>
    /// Seconds remaining until the next automatic shake.
    /// </summary>
    private float curTime;
    private bool needShake;
    private Transform currentShakeTarget;
    public float time = 3f;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        if (!needShake)
        {
            return;
        }

        curTime -= Time.deltaTime;
        // Resetting before shaking gives one shake every `time` seconds, 3 by default.
        if (curTime <= 0f)
        {
            ResetShake();
            Shake();
        }
    }

    public void BeginShake()
    {
        needShake = true;
        ResetShake();
    }

    public void StopShake()
    {
        needShake = false;
        transform.DOKill();
    }

    public void ResetShake()
    {
        curTime = time;
    }

    public void Shake(Action callBack = null,float changeScale = 0.15f,float during = 1f)
    {
        Vector3 originaScale = transform.localScale;
        // Targeting the transform lets StopShake's DOKill cancel this sequence.
        Sequence sequence = DOTween.Sequence().SetTarget(transform);
        // A positive x*y stretches one axis while squashing the other. A mirrored scale moves both
        // axes together instead. Example with scale (1,1), 0.15 and 1s: (1.15,0.85) at 0.25s, then
        // (0.85,1.15) at 0.5s, then back to (1,1) after 0.333s more, about 0.83s in all.
        if (originaScale.x * originaScale.y > 0)
        {
            sequence.Append(transform.DOScale(new Vector3(originaScale.x + changeScale, originaScale.y - changeScale, originaScale.z), during / 4f));
            sequence.Append(transform.DOScale(new Vector3(originaScale.x - changeScale, originaScale.y + changeScale, originaScale.z), during / 4f));
        }
        else
        {
            sequence.Append(transform.DOScale(new Vector3(originaScale.x-changeScale, originaScale.y - changeScale, originaScale.z), during / 4f));
            sequence.Append(transform.DOScale(new Vector3(originaScale.x+changeScale, originaScale.y + changeScale, originaScale.z), during / 4f));
        }

        sequence.Append(transform.DOScale(new Vector3(originaScale.x, originaScale.y, originaScale.z), during / 3f));
        sequence.Play();
        // The callback is optional and runs only when the whole sequence completes.
        sequence.OnComplete(() => {
            if(callBack != null)
            {
                callBack();
            }
        });
    }
}
