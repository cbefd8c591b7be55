/*
 * Erases on one or more RenderTexturePainter canvases while the tool is dragged. Each drag frame
 * takes the trigger point, or the drag target when no trigger is set, converts it to screen space
 * with the main camera, and draws there on every initialized painter. Drag end ends the stroke on
 * them. A particle effect plays from drag begin until the return tween finishes.
 */
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// 橡皮擦工具
/// </summary>
public class EarserTool : BaseTool
{
    [Space]
    [Header("Earser Tool")]
    public RenderTexturePainter[] painterCanvas;

    public ParticleSystem dragingParticle;

    protected override void Start()
    {
        base.Start();
    }

    protected override void OnDragToolBegin(UGUIDrag drag, PointerEventData eventData)
    {
        base.OnDragToolBegin(drag, eventData);

        if (dragingParticle)
        {
            dragingParticle.Play();
        }
        
        m_OnToolStart.Invoke();
    }
    protected override void OnDragTool(UGUIDrag drag, PointerEventData eventData)
    {
        base.OnDragTool(drag, eventData);

        Transform trigger = m_drag.triggerPos != null ? m_drag.triggerPos : m_drag.dragTarget;

        foreach (var painter in painterCanvas)
        {
            // Painters that are not initialized yet are skipped on each frame instead of being
            // drawn on.
            if (painter.isInited)
            {
                painter.Drawing(Camera.main.WorldToScreenPoint(trigger.position));
            }
        }
    }
    protected override void OnDragToolEnd(UGUIDrag drag, PointerEventData eventData)
    {
        base.OnDragToolEnd(drag, eventData);

        foreach (var painter in painterCanvas)
        {
            if (painter.isInited)
            {
                painter.EndDraw();
            }
        }
        
        m_OnToolEnd.Invoke();
    }
    protected override void OnDragToolTweenOver(UGUIDrag drag)
    {
        base.OnDragToolTweenOver(drag);

        if (dragingParticle)
        {
            dragingParticle.Stop();
        }
    }

    public override void ResetStatus()
    {
    }

    public override void InitStatus() { }
}
