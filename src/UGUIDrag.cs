using System;
using UnityEngine;
using UnityEngine.EventSystems;
using DG.Tweening;

/// <summary>
/// Drags a uGUI tool with the pointer. While dragging it tells its own object, through
/// onHoverMethodName, which colliders lie under the trigger point, and through
/// onHoverOutMethodName when none do any more. On release the tool tweens back to where it was
/// picked up, and OnTweenOverAction is raised when it arrives.
/// </summary>
public class UGUIDrag : MonoBehaviour, IPointerDownHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    /// <summary>
    /// The object that moves; this one when not set.
    /// </summary>
    public Transform dragTarget;

    /// <summary>
    /// The point that touches the targets; the drag target when not set.
    /// </summary>
    public Transform triggerPos;

    public float triggerRadius = 0.2f;

    public bool canDrag = true;

    public float backDuration = 0.3f;

    public bool sendHoverEvent;
    public string onHoverMethodName;
    public string onHoverOutMethodName;

    /// <summary>
    /// Asked when the pointer goes down; a drag begins only when every handler said yes.
    /// </summary>
    public event Func<PointerEventData, bool> DragValidCheckEvent;

    public Action<UGUIDrag, PointerEventData> OnBeginDragAction;
    public Action<UGUIDrag, PointerEventData> OnDragAction;
    public Action<UGUIDrag, PointerEventData> OnEndDragAction;

    /// <summary>
    /// Raised each time the tool has tweened back home.
    /// </summary>
    public event Action<UGUIDrag> OnTweenOverAction;

    Vector3 m_homePosition;
    Vector3 m_offset;
    bool m_dragging;
    bool m_hovering;
    bool m_pressValid;
    bool m_returning;

    public bool isDragging
    {
        get { return m_dragging; }
    }

    void Awake()
    {
        if (dragTarget == null)
        {
            dragTarget = transform;
        }
        if (triggerPos == null)
        {
            triggerPos = dragTarget;
        }
        m_homePosition = dragTarget.localPosition;
    }

    Vector3 PointerWorld(PointerEventData eventData)
    {
        Vector3 world = Camera.main != null ? Camera.main.ScreenToWorldPoint(eventData.position) : (Vector3)eventData.position;
        world.z = dragTarget.position.z;
        return world;
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        m_pressValid = false;
        if (!canDrag || m_dragging)
        {
            return;
        }
        if (DragValidCheckEvent != null)
        {
            foreach (Func<PointerEventData, bool> check in DragValidCheckEvent.GetInvocationList())
            {
                if (!check(eventData))
                {
                    return;
                }
            }
        }
        m_pressValid = true;
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        if (!m_pressValid || !canDrag || m_dragging)
        {
            return;
        }
        m_dragging = true;
        if (!m_returning)
        {
            m_homePosition = dragTarget.localPosition;
        }
        dragTarget.DOKill();
        m_offset = dragTarget.position - PointerWorld(eventData);
        if (OnBeginDragAction != null)
        {
            OnBeginDragAction(this, eventData);
        }
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (!m_dragging || !canDrag)
        {
            return;
        }
        dragTarget.position = PointerWorld(eventData) + m_offset;
        if (OnDragAction != null)
        {
            OnDragAction(this, eventData);
        }
        if (sendHoverEvent)
        {
            CheckHover();
        }
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        if (!m_dragging)
        {
            return;
        }
        EndDrag(eventData);
        if (canDrag)
        {
            BackPosition();
        }
    }

    void EndDrag(PointerEventData eventData)
    {
        m_dragging = false;
        HoverOut();
        if (OnEndDragAction != null)
        {
            OnEndDragAction(this, eventData);
        }
    }

    void CheckHover()
    {
        Collider2D[] hovered = Physics2D.OverlapCircleAll(triggerPos.position, triggerRadius);
        if (hovered.Length > 0)
        {
            m_hovering = true;
            if (!string.IsNullOrEmpty(onHoverMethodName))
            {
                SendMessage(onHoverMethodName, hovered, SendMessageOptions.DontRequireReceiver);
            }
        }
        else
        {
            HoverOut();
        }
    }

    void HoverOut()
    {
        if (m_hovering)
        {
            m_hovering = false;
            if (sendHoverEvent && !string.IsNullOrEmpty(onHoverOutMethodName))
            {
                SendMessage(onHoverOutMethodName, SendMessageOptions.DontRequireReceiver);
            }
        }
    }

    /// <summary>
    /// Takes the tool from the finger, ending a held drag, and tweens it back to where it was
    /// picked up.
    /// </summary>
    public void BackPosition()
    {
        if (m_dragging)
        {
            EndDrag(null);
        }
        dragTarget.DOKill();
        m_returning = true;
        dragTarget.DOLocalMove(m_homePosition, backDuration).OnComplete(() =>
        {
            if (OnTweenOverAction != null)
            {
                OnTweenOverAction(this);
            }
        }).OnKill(() => m_returning = false);
    }
}
