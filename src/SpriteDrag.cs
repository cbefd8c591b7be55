using System;
using UnityEngine;
using DG.Tweening;

/// <summary>
/// Drags a world-space sprite that has a collider. While dragging it tells its own object each
/// frame, through onHoverMethodName, which colliders lie under the trigger point, or through
/// onHoverOutMethodName that none do; on release it sends onDropMethodName with the colliders
/// under it, then tweens back to where it was picked up unless the drag was paused.
/// </summary>
public class SpriteDrag : MonoBehaviour
{
    /// <summary>
    /// The object that moves; this one when not set.
    /// </summary>
    public Transform dragTarget;

    /// <summary>
    /// The point that touches the targets; the drag target when not set.
    /// </summary>
    public Transform triggerPos;

    public bool canDrag = true;

    public bool touchEnable = true;

    public float backDuration = 0.3f;

    public bool sendHoverEvent = true;
    public string onHoverMethodName = "OnHover";
    public string onHoverOutMethodName = "OnHoverOut";
    public string onDropMethodName = "OnDrop";

    public Action<SpriteDrag> OnBeginDragAction;
    public Action<SpriteDrag> OnDragAction;
    public Action<SpriteDrag> OnEndDragAction;
    public Action<SpriteDrag> OnTweenBackAction;

    Vector3 m_homePosition;
    Vector3 m_offset;
    bool m_dragging;
    bool m_paused;
    bool m_returning;

    void Start()
    {
        if (dragTarget == null)
        {
            dragTarget = transform;
        }
        m_homePosition = dragTarget.localPosition;
    }

    Transform Trigger
    {
        get { return triggerPos ? triggerPos : dragTarget; }
    }

    Vector3 PointerWorld()
    {
        Vector3 world = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        world.z = dragTarget.position.z;
        return world;
    }

    void OnMouseDown()
    {
        if (!canDrag || !touchEnable || m_dragging)
        {
            return;
        }
        m_dragging = true;
        m_paused = false;
        if (!m_returning)
        {
            m_homePosition = dragTarget.localPosition;
        }
        dragTarget.DOKill();
        m_offset = dragTarget.position - PointerWorld();
        if (OnBeginDragAction != null)
        {
            OnBeginDragAction(this);
        }
    }

    void OnMouseDrag()
    {
        if (!m_dragging || !canDrag || !touchEnable)
        {
            return;
        }
        dragTarget.position = PointerWorld() + m_offset;
        if (OnDragAction != null)
        {
            OnDragAction(this);
        }
        if (sendHoverEvent)
        {
            Collider2D[] hovered = Overlapped();
            if (hovered.Length > 0)
            {
                SendMessage(onHoverMethodName, hovered, SendMessageOptions.DontRequireReceiver);
            }
            else
            {
                SendMessage(onHoverOutMethodName, SendMessageOptions.DontRequireReceiver);
            }
        }
    }

    void OnMouseUp()
    {
        if (!m_dragging)
        {
            return;
        }
        m_dragging = false;
        SendMessage(onDropMethodName, Overlapped(), SendMessageOptions.DontRequireReceiver);
        if (OnEndDragAction != null)
        {
            OnEndDragAction(this);
        }
        if (!m_paused)
        {
            BackPosition();
        }
    }

    /// <summary>
    /// The colliders under the trigger point, other than the dragged object's own.
    /// </summary>
    Collider2D[] Overlapped()
    {
        return Array.FindAll(Physics2D.OverlapPointAll(Trigger.position), c => !c.transform.IsChildOf(dragTarget) && !c.transform.IsChildOf(transform));
    }

    /// <summary>
    /// Stops following the pointer and leaves the sprite where it is, with no return.
    /// </summary>
    public void PauseDragState()
    {
        m_dragging = false;
        m_paused = true;
        dragTarget.DOKill();
    }

    /// <summary>
    /// Ends the drag and tweens home.
    /// </summary>
    public void EndDragAndBackPosition()
    {
        if (m_dragging)
        {
            m_dragging = false;
            if (OnEndDragAction != null)
            {
                OnEndDragAction(this);
            }
        }
        BackPosition();
    }

    void BackPosition()
    {
        dragTarget.DOKill();
        m_returning = true;
        dragTarget.DOLocalMove(m_homePosition, backDuration).OnComplete(() =>
        {
            if (OnTweenBackAction != null)
            {
                OnTweenBackAction(this);
            }
        }).OnKill(() => m_returning = false);
    }
}
