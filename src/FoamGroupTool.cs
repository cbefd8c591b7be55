/*
 * Adds foam over a grid of check points while the tool is dragged. Each drag frame takes the
 * trigger position into the container's local space and spawns a scaled-in foam prefab at every
 * empty check point in range, keyed in a dictionary by the point's coordinates. Once the share of
 * filled points reaches addFoamCompleteRate, onAddComplete fires once until ClearFoamData runs.
 * RemoveFoam shrinks and destroys foam within a radius. ResetStatus stops sounds and restores the
 * icon, and without keepStatus it also clears all foam and the current-tool slot.
 */
using DG.Tweening;
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.EventSystems;

/// <summary>
/// 添加泡沫组
/// </summary>
public class FoamGroupTool : BaseTool
{
    [Space]
    [Header("Foam Group Tool Setting")]
    public ScribbleCheckData checkData;

    public Transform foamPrefab;

    public Transform foamAddContainer;

    [Header("Sound Effect")]
    public AudioClip addFoamSound;
    public AudioClip removeFoamSound;
    public string addFoamSoundPath;
    public string removeFoamSoundPath;

    /// <summary>
    /// Check points in the container's local space, read from checkData in Start.
    /// </summary>
    List<Vector2> foamZonePoints;

    /// <summary>
    /// Maps "x-y" point keys to spawned foam, so each check point holds at most one foam; its Count
    /// is foamCount.
    /// </summary>
    Dictionary<string, Transform> foamsDictionary;

    public UnityEngine.Events.UnityEvent onAddComplete;

    /// <summary>
    /// 完成状态
    /// </summary>
    bool m_isComplete = false;

    // 比如需要洗60%的泡沫就添加完毕
    public float addFoamCompleteRate = 0.95f;

    /// <summary>
    /// 正负范围
    /// </summary>
    [Header("Random Offset/Scale")]
    public float randomOffset = 0.25f;

    /// <summary>
    /// Plus-or-minus range added to the prefab's x scale to get each foam's target scale.
    /// </summary>
    public float randomScale = 0.5f;
    
    /// <summary>
    /// 当前泡沫数量
    /// </summary>
    public int foamCount
    {
        get { return foamsDictionary.Count; }
    }

    protected override void Start()
    {
        base.Start();
        foamZonePoints = checkData.checkPoints;
        // Created in Start, so foamCount and the add and remove methods need Start to have run
        // first.
        foamsDictionary = new Dictionary<string, Transform>();
    }

    protected override void OnDragTool(UGUIDrag drag, PointerEventData eventData)
    {
        base.OnDragTool(drag, eventData);

        AddFoam(drag.triggerPos.position);
    }

    /// <summary>
    /// Resets the current tool when it is a FoamGroupTool and puts its default icon back.
    /// </summary>
    public static void DisableCurrentFoamTool()
    {
        if (BaseTool.currentTool != null && BaseTool.currentTool is FoamGroupTool)
        {
            BaseTool.currentTool.ResetAnim();

            var currentFoam = BaseTool.currentTool as FoamGroupTool;
            // The slot is cleared before the sprite is restored, and the sprite is restored only
            // when a used sprite is configured.
            BaseTool.currentTool = null;

            if (currentFoam != null && currentFoam.tool_used_sprite != null)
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
            // RemoveFoarmAnim destroys a child only when its tween ends, so children stay in place
            // and the index loop reaches every one.
            for (int i = 0; i < foamAddContainer.childCount; i++)
            {
                RemoveFoarmAnim(foamAddContainer.GetChild(i));
            }

            if (BaseTool.currentTool != null && BaseTool.currentTool is FoamGroupTool)
            {
                BaseTool.currentTool = null;
            }

            // Keys and the completion flag are cleared while the foam objects are still shrinking.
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
            // The key comes from the point's coordinates, so (1.5, -2) becomes "1.5--2". Two
            // points with equal coordinates share one key.
            string key = foamPos.x + "-" + foamPos.y;

            // Reach is gridSize.x × 0.01, so a grid size of 50 gives 0.5 local units. Several
            // points can fill in one call.
            if (foamsDictionary.ContainsKey(key) == false
                && Vector2.Distance(mouseFoamPos, foamPos) < checkData.gridSize.x * 0.01f)
            {
                var foam = GameObject.Instantiate(foamPrefab);
                foam.parent = foamAddContainer;
                foam.localScale = Vector3.zero;
                // Z steps back 0.01 per child, counting the new one since it is already parented.
                // A container holding 3 foams gives the new one z = -0.04.
                foam.localPosition = new Vector3(foamPos.x + Random.Range(-randomOffset, randomOffset), foamPos.y + Random.Range(-randomOffset, randomOffset), -foamAddContainer.childCount * 0.01f);

                // Grows from zero over 0.3 seconds to the prefab's x scale plus up to randomScale
                // either way, applied to all axes.
                foam.DOScale(foamPrefab.localScale.x + Random.Range(-randomScale, randomScale), 0.3f);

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
                if (!m_isComplete && rate >= addFoamCompleteRate)
                {
                    m_isComplete = true;

                    onAddComplete.Invoke();
                    // Stops adding more foam in this call once complete; m_isComplete is reset
                    // only with the foam data, so the event fires once a round.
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
                // The key is dropped at once while the object shrinks, so foamCount falls
                // immediately.
                RemoveFoarmAnim(foamsDictionary[key]);
                foamsDictionary.Remove(key);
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

        // The object is destroyed only after the 0.25 second shrink ends.
        foam.DOScale(0f, 0.25f).OnComplete(() =>
        {
            GameObject.Destroy(foam.gameObject);
        });
    }

    public void ClearFoamData()
    {
        foamsDictionary.Clear();
        m_isComplete = false;
    }

    private void OnDisable()
    {
        // Ends a drag in progress when the object is disabled, passing null event data.
        if (m_drag.isDragging)
            OnDragToolEnd(m_drag, null);
    }
}
