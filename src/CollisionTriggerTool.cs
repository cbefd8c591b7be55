/*
 * Turns a draggable tool into a hover detector over a set of 2D colliders. Start collects the
 * colliders, taking them from a container when one is set, and disables them. Drag begin enables
 * them and drag end disables them again, so they only respond while the tool is held. During a
 * drag, OnToolHover checks the hovered colliders against the working list, records the first match
 * as currentCollider and raises the hover event, and OnToolHoverOut raises the out event. The
 * Remove methods lower targetColliderCount and run a completion callback when it reaches zero,
 * while totalColliderCount only grows through AddCollider.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

/// <summary>
/// 碰撞工具
/// </summary>
public class CollisionTriggerTool : BaseTool
{
    [Header("Collision Trigger Tool")]
    /// <summary>
    /// 只发送一次碰撞事件
    /// </summary>
    public bool sendHoverEvtOnce = false;

    /// <summary>
    /// List set in the Inspector. Start replaces it with the container's child colliders when
    /// collidersContainer is set, and later additions and removals go to _colliders, not to this
    /// array.
    /// </summary>
    public Collider2D[] colliders;
    /// <summary>
    /// Working copy built in Start. Hover matching, enabling, disabling and removal all use this
    /// list.
    /// </summary>
    List<Collider2D> _colliders;

    public Transform collidersContainer;

    public ParticleSystem dragingParticle;
    public ParticleSystem hoverParticle;

    /// <summary>
    /// Hover events sent since the last drag begin or reset. With sendHoverEvtOnce, any value above
    /// zero blocks further hover events.
    /// </summary>
    protected int m_sendCount;
    [SerializeField]
    protected UnityEvent m_onHoverCollisions = new UnityEvent();
    [SerializeField]
    protected UnityEvent m_onHoverOutCollisions = new UnityEvent();

    private Collider2D m_currentCollider;
    public Collider2D currentCollider
    {
        get { return m_currentCollider; }
    }

    public UnityEvent onHoverCollisionsEvt
    {
        get { return m_onHoverCollisions; }
    }
    public UnityEvent onHoverOutCollisionsEvt
    {
        get { return m_onHoverOutCollisions; }
    }

    [HideInInspector]
    public int targetColliderCount;
    [HideInInspector]
    public int totalColliderCount;
    protected override void Start()
    {
        base.Start();

        // The method names given here must stay equal to the handler names below, because the drag
        // component is given strings, not delegates.
        if (m_drag)
        {
            m_drag.sendHoverEvent = true;
            m_drag.onHoverMethodName = "OnToolHover";
            m_drag.onHoverOutMethodName = "OnToolHoverOut";
        }

        if (collidersContainer != null)
        {
            colliders = collidersContainer.GetComponentsInChildren<Collider2D>();
        }

        // Colliders start disabled so that they react only once a drag begins.
        if (colliders != null)
        {
            foreach (var collider in colliders)
            {
                if (collider)
                {
                    collider.enabled = false;
                }
            }
        }

        totalColliderCount = targetColliderCount = colliders.Length;
        // Counts and list are taken after the container lookup. For example, a container with 3
        // child colliders gives both counts 3 and a 3-item list.
        _colliders = colliders.ToList();
    }

    /// <summary>
    /// 在Trigger二级区域上方
    /// </summary>
    /// <param name="hoverObjs"></param>
    protected virtual void OnToolHover(Collider2D[] hoverObjs)
    {
        if (sendHoverEvtOnce && m_sendCount > 0)
        {
            return;
        }

        if (_colliders != null && _colliders.Count > 0)
        {
            bool isHovered = false;

            // Every hovered collider is compared with every tracked one. Only the first match sets
            // m_currentCollider, and later matches just keep isHovered true, so hovering tracked A
            // and B in that order selects A.
            foreach (var t in hoverObjs)
            {
                foreach (var c in _colliders)
                {
                    if (t == c)
                    {
                        if (!isHovered)
                        {
                            m_currentCollider = t;
                        }

                        isHovered = true;
                    }
                }
            }

            if (isHovered)
            {
                if (hoverParticle && !hoverParticle.isPlaying)
                {
                    hoverParticle.Play();
                }

                // Counted and raised once per call that finds a match, so without sendHoverEvtOnce
                // the event repeats on each hover report.
                m_sendCount++;
                m_onHoverCollisions.Invoke();
            }
        }
    }
    protected virtual void OnToolHoverOut()
    {
        // Raised even when no tracked collider was hovered and the hover event never fired.
        m_onHoverOutCollisions.Invoke();

        if (hoverParticle)
        {
            hoverParticle.Stop();
        }
    }

    protected override void OnDragToolBegin(UGUIDrag drag, PointerEventData eventData)
    {
        base.OnDragToolBegin(drag, eventData);

        if (_colliders != null && _colliders.Count > 0)
        {
            foreach (Collider2D collider in _colliders)
            {
                if (collider)
                {
                    collider.enabled = true;
                }
            }
        }

        if (dragingParticle)
        {
            dragingParticle.Play();
        }

        // Clearing the counter here lets sendHoverEvtOnce allow one hover event per drag.
        m_sendCount = 0;
    }
    protected override void OnDragToolEnd(UGUIDrag drag, PointerEventData eventData)
    {
        base.OnDragToolEnd(drag, eventData);

        if (_colliders != null && _colliders.Count > 0)
        {
            foreach (Collider2D collider in _colliders)
            {
                if (collider)
                {
                    collider.enabled = false;
                }
            }
        }
        if (dragingParticle)
        {
            dragingParticle.Stop();
        }

        if (hoverParticle && hoverParticle.isPlaying)
        {
            hoverParticle.Stop();
        }

        // Raised after the colliders are disabled and the particles stopped.
        m_OnToolEnd.Invoke();
    }

    public override void ResetStatus()
    {
        // With keepStatus set, the colliders keep their enabled state; the send counter is cleared
        // either way.
        if (!keepStatus)
        {
            foreach (Collider2D collider in _colliders)
            {
                if (collider)
                {
                    collider.enabled = false;
                }
            }
        }

        m_sendCount = 0;
    }

    private void OnDisable()
    {
    }

    public override void InitStatus() { }

    /// <summary>
    /// 添加一个新碰撞块
    /// </summary>
    /// <param name="col"></param>
    /// <param name="indicator">拖动提示指示图片</param>
    public void AddCollider(Collider2D col, GameObject indicator = null)
    {
        // No duplicate check is made. A collider added twice is counted twice, and List.Remove
        // takes out one copy per removal.
        _colliders.Add(col);
        totalColliderCount++;
        targetColliderCount++;

        if (indicator != null)
        {
            // RemoveCurrentCollider removes a child named Arrow of the collider from this list. An
            // indicator added here is dropped on removal only if it is that child.
            _draggingTips.Add(indicator.transform);
        }
    }

    public void RemoveCurrentCollider(System.Action completeCallBack = null, bool destory = true)
    {
        // Does nothing until a hover has set m_currentCollider. Because it is cleared below, a
        // second call without a new hover also does nothing.
        if (m_currentCollider != null)
        {
            _colliders.Remove(m_currentCollider);
            // For example, with 2 targets the first removal leaves 1, and the second leaves 0 and
            // runs completeCallBack if one was given.
            targetColliderCount--;

            Transform arrow = m_currentCollider.transform.Find("Arrow");
            if (arrow != null)
            {
                _draggingTips.Remove(arrow);
            }

            if (destory)
            {
                Destroy(m_currentCollider.gameObject);
            }

            m_currentCollider = null;

            if (completeCallBack != null && targetColliderCount == 0)
            {
                completeCallBack();
            }
        }
    }
    public void RemoveTargetCollider(Collider2D col, System.Action completeCallBack, bool destory = true)
    {
        // No presence check is made here: the count drops even if col was not in the list, and
        // m_currentCollider is left as it is.
        _colliders.Remove(col);
        targetColliderCount--;

        if (destory)
        {
            Destroy(col.gameObject);
        }

        if (completeCallBack != null && targetColliderCount == 0)
        {
            completeCallBack();
        }
    }
}
