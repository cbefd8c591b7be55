/*
 * Washes foam off several FoamTool areas while the tool is dragged. Drag begin starts the shower
 * particle and releases a FoamTool that is current, and each drag frame removes foam within the
 * drag's trigger radius from every area. onCleanComplete fires on the frame when the combined foam
 * count goes from above zero to zero. The shower keeps playing until the return tween finishes.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// 清洗泡沫组
/// </summary>
public class FoamCleanGroupTool : BaseTool
{
    [Space]
    [Header("Foam Clean Group Tool")]
    public ParticleSystem showerParticle;
    
    public FoamTool[] foamTools;
    
    /// <summary>
    /// 清除完毕事件
    /// </summary>
    public UnityEngine.Events.UnityEvent onCleanComplete;

    protected override void OnDragToolBegin(UGUIDrag drag, PointerEventData eventData)
    {
        base.OnDragToolBegin(drag, eventData);

        if (showerParticle)
        {
            showerParticle.Play();
        }

        // Clears BaseTool.currentTool only when it is a FoamTool, so a current FoamGroupTool is
        // left in place.
        FoamTool.DisableCurrentFoamTool();

        m_OnToolStart.Invoke();
    }
    protected override void OnDragTool(UGUIDrag drag, PointerEventData eventData)
    {
        base.OnDragTool(drag, eventData);

        /// 清除前数量
        int preCount = 0;
        for (int i = 0; i < foamTools.Length; i++)
        {
            preCount += foamTools[i].foamCount;
        }

        /// 清除泡沫
        for (int i = 0; i < foamTools.Length; i++)
        {
            foamTools[i].RemoveFoam(m_drag.triggerPos.position, drag.triggerRadius);
        }

        /// 清除后数量
        int lastCount = 0;
        for (int i = 0; i < foamTools.Length; i++)
        {
            lastCount += foamTools[i].foamCount;
        }

        /// 清除完成
        if (preCount > 0 && lastCount == 0)
        {
            onCleanComplete.Invoke();
        }
    }
    protected override void OnDragToolEnd(UGUIDrag drag, PointerEventData eventData)
    {
        base.OnDragToolEnd(drag, eventData);

        m_OnToolEnd.Invoke();
    }
    protected override void OnDragToolTweenOver(UGUIDrag drag)
    {
        base.OnDragToolTweenOver(drag);

        if (showerParticle)
        {
            showerParticle.Stop();
        }
    }

    public override void ResetStatus() { }
    public override void InitStatus() { }

    private void OnDisable()
    {
        // Ends an active drag when the object is disabled, passing null event data.
        if (m_drag.isDragging)
            OnDragToolEnd(m_drag, null);
    }
}
