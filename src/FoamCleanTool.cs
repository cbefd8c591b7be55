/*
 * Runs the same washing flow as the group version, plus a progress bar. Start totals the foam
 * across all FoamTool areas. Each drag frame removes foam within the trigger radius and sends this
 * object's name and the cleaned fraction through Messenger. Drag end hides the bar and stops the
 * shower. onCleanComplete fires on the frame the total drops from above zero to zero, and
 * RemoveAllFoam resets each area.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// 清洗泡沫工具
/// </summary>
public class FoamCleanTool : BaseTool
{
    [Space]
    [Header("Foam Clean Tool")]
    public ParticleSystem showerParticle;

    public FoamTool[] foamTools;

    /// <summary>
    /// 状态1：清除完毕事件
    /// </summary>
    public UnityEngine.Events.UnityEvent onCleanComplete;

    /// <summary>
    /// 总泡沫数量
    /// </summary>
    int _totalFoamCount;

    [Header("显示进度条")]
    public bool showProgress = true;

    protected override void Start()
    {
        base.Start();

        // Totals the foam at Start, so areas filled later need RefreshTotalFoamCount before
        // washing for the progress value to be right.
        RefreshTotalFoamCount();
    }

    public void RefreshTotalFoamCount()
    {
        _totalFoamCount = 0;
        for (int i = 0; i < foamTools.Length; i++)
        {
            _totalFoamCount += foamTools[i].foamCount;
        }
    }

    protected override void OnDragToolBegin(UGUIDrag drag, PointerEventData eventData)
    {
        base.OnDragToolBegin(drag, eventData);

        if (showerParticle)
        {
            showerParticle.Play();
        }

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

        // Fraction cleaned out of the last refreshed total. For example, a total of 40 with 10
        // left gives (40 - 10) / 40 = 0.75; foam added after the refresh can push the value below
        // zero.
        float progress = (float)(_totalFoamCount - lastCount) / _totalFoamCount;

        if (showProgress)
        {
            // The show message is sent on every drag frame, keyed by this object's name, before
            // the new value.
            Messenger.DispatchEvent<string>("event_show_progress_indicator", name);
            Messenger.DispatchEvent<string, float>("event_set_progress_indicator_progress", name, progress);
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

        if (showProgress)
        {
            Messenger.DispatchEvent("event_hide_progress_indicator");
        }

        if (showerParticle)
        {
            showerParticle.Stop();
        }
    }
    protected override void OnDragToolTweenOver(UGUIDrag drag)
    {
        base.OnDragToolTweenOver(drag);
    }

    public void RemoveAllFoam()
    {
        for (int i = 0; i < foamTools.Length; i++)
        {
            // Relies on each FoamTool's ResetStatus, which clears its foam only when that tool's
            // keepStatus is off.
            foamTools[i].ResetStatus();
        }
    }

    public override void ResetStatus() { }
    public override void InitStatus() { }

    private void OnDisable()
    {
        // Runs the end handler whenever the object is disabled, even with no drag in progress,
        // passing null event data.
        OnDragToolEnd(m_drag, null);
    }
}
