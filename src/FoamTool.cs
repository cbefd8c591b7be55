/*
 * Fills an area with foam while the tool is dragged and lets the clean tools remove it. Each drag
 * frame converts the trigger position to the container's local space and spawns foam at every
 * empty check point in range, keyed by the point's coordinates. New foam scales in and then pulses
 * without end. Progress toward addFoamCompleteRate goes out through Messenger under this object's
 * name, and onAddComplete fires when the rate is reached while isComplete is false. RemoveFoam
 * drops foam inside a radius with a chance set by removeRate, and the static
 * DisableCurrentFoamTool releases a FoamTool held in BaseTool.currentTool.
 */
using DG.Tweening;
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.EventSystems;

/// <summary>
/// 添加泡沫
/// </summary>
public class FoamTool : BaseTool
{
    [Space]
    [Header("Foam Tool Setting")]
    public ScribbleCheckData checkData;

    public Transform foamPrefab;

    public Transform foamAddContainer;

    [Header("Sound Effect")]
    public AudioClip addFoamSound;
    public AudioClip removeFoamSound;
    public string addFoamSoundPath;
    public string removeFoamSoundPath;

    List<Vector2> foamZonePoints;

    /// <summary>
    /// Keyed by the "x-y" text of each check point, so there is at most one foam per point.
    /// foamCount reads its Count, which the clean tools sum before and after removal.
    /// </summary>
    Dictionary<string, Transform> foamsDictionary = new Dictionary<string, Transform>();

    public UnityEngine.Events.UnityEvent onAddComplete;

    /// <summary>
    /// Set to true only in AddFoam, and ClearFoamData leaves it unchanged. After the first
    /// completion, onAddComplete does not fire again unless this public field is set back to false.
    /// </summary>
    public bool isComplete;

    // 比如需要洗60%的泡沫就添加完毕
    public float addFoamCompleteRate = 0.95f;

    /// <summary>
    /// 正负范围
    /// </summary>
    [Header("Random Offset/Scale")]
    public float randomOffset = 0.25f;

    public float randomScale = 0.5f;

    /// <summary>
    /// 当前泡沫数量
    /// </summary>
    public int foamCount
    {
        get { return foamsDictionary.Count; }
    }

    [Header("显示进度条")]
    public bool showProgress = true;

    [Header("清除概率")]
    [Range(50, 100)]
    public int removeRate = 100;
    
    protected override void Start()
    {
        base.Start();
        // Check points are read from checkData at Start, and AddFoam and RemoveFoam use them from
        // then on.
        foamZonePoints = checkData.checkPoints;
    }

    protected override void OnDragTool(UGUIDrag drag, PointerEventData eventData)
    {
        base.OnDragTool(drag, eventData);

        AddFoam(drag.triggerPos.position);
    }

    protected override void OnDragToolEnd(UGUIDrag drag, PointerEventData eventData)
    {
        base.OnDragToolEnd(drag, eventData);

        if (showProgress)
        {
            // Hides the bar that AddFoam shows during the drag.
            Messenger.DispatchEvent("event_hide_progress_indicator");
        }
    }

    public static void DisableCurrentFoamTool()
    {
        if (BaseTool.currentTool != null && BaseTool.currentTool is FoamTool)
        {
            BaseTool.currentTool.ResetAnim();

            var currentFoam = BaseTool.currentTool as FoamTool;
            BaseTool.currentTool = null;

            // The default sprite comes back only when tool_used_sprite is set. Both clean tools
            // call this helper at drag begin.
            if (currentFoam.tool_used_sprite != null)
            {
                currentFoam.tool_default_Image.sprite = currentFoam.m_tool_default_sprite;
            }
        }
    }

    public override void ResetStatus()
    {
        ResetAnim();

        if (!string.IsNullOrEmpty(dragingToolSoundPath))
        {
            AudioManager.Instance.StopMusicByPath(dragingToolSoundPath);
        }

        if (dragingToolSound && !string.IsNullOrEmpty(m_dragingToolSoundId))
        {
            AudioManager.Instance.StopMusicByPath(m_dragingToolSoundId);
        }

        if (tool_default_Image)
        {
            tool_default_Image.sprite = m_tool_default_sprite;
        }

        if (!keepStatus)
        {
            // Children are destroyed only after their tween ends, so the child count stays fixed
            // and the index loop reaches them all.
            for (int i = 0; i < foamAddContainer.childCount; i++)
            {
                RemoveFoarmAnim(foamAddContainer.GetChild(i));
            }

            if (BaseTool.currentTool != null && BaseTool.currentTool is FoamTool)
            {
                BaseTool.currentTool = null;
            }

            ClearFoamData();
        }
    }

    public override void InitStatus() { }

    public void AddFoam(Vector3 worldPos)
    {
        Vector2 mouseFoamPos = foamAddContainer.InverseTransformPoint(worldPos);
        for (int i = 0; i < foamZonePoints.Count; i++)
        {
            Vector2 foamPos = foamZonePoints[i];
            // Point (1.5, -2) gives the key "1.5--2", the same key RemoveFoam builds to find it.
            string key = foamPos.x + "-" + foamPos.y;

            // Reach is gridSize.x × 0.01 local units, so a grid size of 50 gives 0.5. Every empty
            // point in reach gets foam in the same call.
            if (foamsDictionary.ContainsKey(key) == false
                && Vector2.Distance(mouseFoamPos, foamPos) < checkData.gridSize.x * 0.01f)
            {
                /// 泡沫
                var foam = GameObject.Instantiate(foamPrefab);
                foam.parent = foamAddContainer;
                foam.localScale = Vector3.zero;
                // Z drops 0.01 per child, counting the new one. A container holding 3 foams gives
                // the new one z = -0.04.
                foam.localPosition = new Vector3(foamPos.x + Random.Range(-randomOffset, randomOffset), foamPos.y + Random.Range(-randomOffset, randomOffset), -foamAddContainer.childCount * 0.01f);

                float targetScale = foamPrefab.localScale.x + Random.Range(-randomScale, randomScale);

                foam.DOScale(targetScale, 0.3f)
                    .OnComplete(() =>
                    {
                        // After the grow-in, the relative yoyo loop swings the scale between
                        // targetScale and 1.2 × targetScale without end. Random.Range on ints
                        // excludes the upper bound, so each half-cycle lasts 1 second.
                        foam.DOScale(targetScale * 0.2f, Random.Range(1, 2)).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.InOutSine).SetRelative();
                    });

                foamsDictionary[key] = foam;

                /// 音效
                if (addFoamSound)
                {
                    AudioManager.Instance.PlaySoundEffect(addFoamSound);
                }
                else if (!string.IsNullOrEmpty(addFoamSoundPath))
                {
                    AudioManager.Instance.PlaySoundEffect(addFoamSoundPath);
                }

                /// 完成检测
                float rate = (float)foamsDictionary.Count / checkData.checkPoints.Count;
                // Scaled so that reaching the completion rate reads as 1. For example, a rate of
                // 0.475 with the default 0.95 gives 0.5.
                float progress = rate / addFoamCompleteRate;

                if (showProgress)
                {
                    Messenger.DispatchEvent<string>("event_show_progress_indicator", name);
                    Messenger.DispatchEvent<string, float>("event_set_progress_indicator_progress", name, progress);
                }

                // The return stops any more points from being filled in this call once completion
                // is reached.
                if (!isComplete && rate >= addFoamCompleteRate)
                {
                    isComplete = true;

                    onAddComplete.Invoke();
                    return;
                }
            }
        }
    }

    public void RemoveFoam(Vector3 worldPos, float radius)
    {
        Vector2 mouseFoamPos = foamAddContainer.InverseTransformPoint(worldPos);
        
        for (int i = 0; i < foamZonePoints.Count; i++)
        {
            Vector2 foamPos = foamZonePoints[i];
            string key = foamPos.x + "-" + foamPos.y;

            if (foamsDictionary.ContainsKey(key)
                && Vector2.Distance(mouseFoamPos, foamPos) < radius)
            {
                // Random.Range(0,100) gives 0 to 99; with removeRate 80 it succeeds when the value
                // is 20 or more, 80 in 100. Foam that survives can be caught on a later frame.
                bool remove = Random.Range(0, 100) >= 100 - removeRate;
                if (remove)
                {
                    RemoveFoarmAnim(foamsDictionary[key]);
                    foamsDictionary.Remove(key);
                }
            }
        }
    }

    private void RemoveFoarmAnim(Transform foam)
    {
        /// 音效
        if (removeFoamSound)
        {
            AudioManager.Instance.PlaySoundEffect(removeFoamSound);
        }
        else if (!string.IsNullOrEmpty(removeFoamSoundPath))
        {
            AudioManager.Instance.PlaySoundEffect(removeFoamSoundPath);
        }

        // Slides down 0.3 world units while shrinking. Both tweens take 0.3 seconds, and
        // destruction waits for the shrink to end.
        foam.DOMoveY(-0.3f, 0.3f).SetRelative();

        foam.DOScale(0, 0.3f).OnComplete(() =>
        {
            GameObject.Destroy(foam.gameObject);
        });
    }

    /// <summary>
    /// Forgets all foam keys without touching the objects. ResetStatus calls it after starting
    /// their removal tweens.
    /// </summary>
    public void ClearFoamData()
    {
        foamsDictionary.Clear();
    }

    private void OnDisable()
    {
        // Runs the end handler on every disable, even with no drag in progress, passing null event
        // data; this hides the progress bar.
        OnDragToolEnd(m_drag, null);
    }
}
