/*
 * Completes a drag gesture when the draggable sprite reaches its target collider. Dragging stops,
 * the sprite glides onto the target in 0.2 s, both sprites fade out in 0.2 s, and OnFinished is
 * raised once the target's fade ends.
 */
using UnityEngine;
using System;
using DG.Tweening;

public class SlideTriggerGesture : MonoBehaviour
{
    public SpriteDragHoverListener dragFrom;

    public Collider2D dragTo;

    public event Action<SlideTriggerGesture> OnFinished;

    void Awake()
    {
    }

    void Start()
    {
        dragFrom.AddSpecifiedTarget(dragTo, null);

        dragFrom.callBack.OnHoverEnterEvent.AddListener(OnHoverEnter);
    }

    public void SetDragEnable(bool enable)
    {
        dragFrom.dragger.touchEnable = enable;
    }

    void OnHoverEnter(GameObject tool, GameObject target)
    {
        // Dragging is paused before the tween takes over the sprite's position.
        dragFrom.dragger.PauseDragState();

        dragFrom.transform.DOMove(dragTo.transform.position, 0.2f).
            OnComplete(() =>
            {
                dragFrom.GetComponent<SpriteRenderer>().DOFade(0, 0.2f);
                dragTo.GetComponent<SpriteRenderer>().DOFade(0, 0.2f)
                .OnComplete(() =>
                {
                    if (OnFinished != null)
                    {
                        OnFinished(this);
                    }
                });
            });

    }
}
