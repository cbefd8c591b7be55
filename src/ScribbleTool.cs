/*
 * Each drag step of the BaseTool takes the drag's trigger point to screen space and feeds it to
 * both the painter and the PaintCompleteChecker on the painter's object. Once Progress reaches
 * checkOverRate, the tool stops both strokes, turns off dragging, sends the tool home and raises
 * OnCheckComplete, once until ResetStatus.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

/// <summary>
/// A drag tool that draws with its painter where its trigger point goes; when the painter's
/// PaintCompleteChecker reaches checkOverRate the tool goes back and OnCheckComplete is raised.
/// </summary>
public class ScribbleTool : BaseTool
{
    [Header("Scribble Tool")]
    public RenderTexturePainter painter;

    public float checkOverRate = 0.9f;

    public UnityEvent OnCheckComplete = new UnityEvent();

    PaintCompleteChecker m_checker;
    bool m_complete;

    protected override void Start()
    {
        base.Start();
        // The painter's object must carry a PaintCompleteChecker; every drag step uses it.
        m_checker = painter.GetComponent<PaintCompleteChecker>();
    }

    protected override void OnDragTool(UGUIDrag drag, PointerEventData eventData)
    {
        base.OnDragTool(drag, eventData);
        // After completion, further drag steps paint nothing until ResetStatus clears the flag.
        if (m_complete)
        {
            return;
        }

        Vector3 pos = Camera.main.WorldToScreenPoint(drag.triggerPos.position);
        painter.Drawing(pos);
        m_checker.Drawing(pos);
        // With 0.9, a Progress of 0.92 completes.
        if (m_checker.Progress >= checkOverRate)
        {
            m_complete = true;
            painter.EndDraw();
            m_checker.EndDraw();
            SetDragEnable(false);
            // This also ends the held drag, so UGUIDrag raises OnEndDragAction before the tween
            // home.
            drag.BackPosition();
            OnCheckComplete.Invoke();
        }
    }

    protected override void OnDragToolEnd(UGUIDrag drag, PointerEventData eventData)
    {
        base.OnDragToolEnd(drag, eventData);
        // Without this, the next drag would join its first point to this stroke's last with a
        // line.
        painter.EndDraw();
        m_checker.EndDraw();
    }

    public override void ResetStatus()
    {
        m_complete = false;
        // With keepStatus, the painting stays and only the completion flag is reset.
        if (!keepStatus)
        {
            painter.ClearCanvas();
        }
    }

    public override void InitStatus() { }
}
