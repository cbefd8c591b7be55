using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Base of the show and disappear effects. By itself it shows and hides its target at once;
/// subclasses animate, and call showEnd and disAppearEnd when they are done.
/// </summary>
public class Effect : MonoBehaviour
{
    public Transform effectTarget;

    /// <summary>
    /// Shows by itself, delay seconds after Start.
    /// </summary>
    public bool autoShow;

    public float delay;

    public event Action OnShowEnd;
    public event Action OnDisAppearEnd;

    protected virtual void Start()
    {
        if (effectTarget == null)
        {
            effectTarget = transform;
        }
        if (autoShow)
        {
            delayShow(delay);
        }
    }

    public virtual void show()
    {
        effectTarget.gameObject.SetActive(true);
        showEnd();
    }

    public virtual void disAppear()
    {
        effectTarget.gameObject.SetActive(false);
        disAppearEnd();
    }

    public void delayShow(float delay)
    {
        StartCoroutine(DelayShow(delay));
    }

    IEnumerator DelayShow(float delay)
    {
        yield return new WaitForSeconds(delay);
        show();
    }

    protected void showEnd()
    {
        if (OnShowEnd != null)
        {
            OnShowEnd();
        }
    }

    protected void disAppearEnd()
    {
        if (OnDisAppearEnd != null)
        {
            OnDisAppearEnd();
        }
    }
}
