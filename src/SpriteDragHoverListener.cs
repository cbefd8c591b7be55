/*
 * Turns a drag of the sprite handled by the SpriteDrag on the same GameObject into hover and drop
 * callbacks against a list of target colliders. Awake pairs each target with an indicator
 * transform, and Start subscribes to the dragger's begin-drag action. Picking the sprite up shows
 * the indicators, and dropping it hides them again. OnTouchMove, OnHoverOut and OnDrop receive the
 * colliders under the sprite and compare them with specifiedTargets. The hovered collider is kept
 * in _hoveringCollider so that enter, stay and exit events can be told apart. Targets can be added
 * or removed at runtime, and removals are counted.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Sprite dragger 的监听器，用于监听Sprite被拖拽的时候，放在了不同的位置时候所触发的回调
/// </summary>
public class SpriteDragHoverListener : MonoBehaviour
{

    /// <summary>
    /// Groups the inspector-exposed events. As the Invoke calls below pass them, the two-argument
    /// events receive the dragged GameObject first and the target collider's GameObject second.
    /// </summary>
    [System.Serializable]
    public class HoveCallBack
    {
        /// <summary>
        /// Raised on each move after the first one that stays over the same target collider.
        /// </summary>
        [Header("在col区域内移动")]
        public UnityEventExt2 OnHoverInEvent = new UnityEventExt2();

        /// <summary>
        /// Raised from OnHoverOut only when no target is currently being hovered.
        /// </summary>
        [Header("在col区域外移动")]
        public UnityEventExt1 OnHoverOutEvent = new UnityEventExt1();

        [Header("拿起")]
        public UnityEventExt1 OnPickEvent = new UnityEventExt1();

        [Header("放下")]
        public UnityEventExt1 OnDropEvent = new UnityEventExt1();

        // hoveringObj , col
        [Header("进入col")]
        public UnityEventExt2 OnHoverEnterEvent = new UnityEventExt2();

        // hoveringObj , col
        [Header("退出col")]
        public UnityEventExt2 OnHoverExitEvent = new UnityEventExt2();

        // hoverObj , col
        [Header("放下在col内")]
        public UnityEventExt2 OnDropInEvent = new UnityEventExt2();

        /// <summary>
        /// Raised only when the drop found no colliders at all, so a drop onto non-target colliders
        /// raises neither this nor OnDropInEvent.
        /// </summary>
        [Header("放下在col外")]
        public UnityEventExt1 OnDropOutEvent = new UnityEventExt1();
    }




    /// <summary>
    /// Filled in Awake from the same GameObject, so it is not set in the inspector.
    /// </summary>
    [HideInInspector]
    public SpriteDrag dragger;

    public HoveCallBack callBack = new HoveCallBack();
    public List<Collider2D> specifiedTargets = new List<Collider2D>();
    public List<Transform> specifiedTargetIndicators = new List<Transform>();

    protected bool _isInTargetArea;
    protected Collider2D _hoveringCollider;
    protected int removedSpecifiedTargetCount;
    /// <summary>
    /// Maps a target collider to the transform that is switched on while dragging. Only targets
    /// with an entry here get an indicator.
    /// </summary>
    public Dictionary<Collider2D, Transform> _specifiedTargetsIndicator = new Dictionary<Collider2D, Transform>();

    public int RemovedSpecifiedTargetCount
    {
        get
        {
            return removedSpecifiedTargetCount;
        }   
    } 

    void Awake()
    {
        dragger = GetComponent<SpriteDrag>();
        // The two lists pair by index, so the map is built only when they have the same length.
        // With mismatched counts, no inspector target gets an indicator, and a collider listed
        // twice makes Dictionary.Add throw.
        if (specifiedTargets.Count == specifiedTargetIndicators.Count)
        {
            for (int i = 0; i < specifiedTargets.Count; i ++ )
            {
                _specifiedTargetsIndicator.Add(specifiedTargets[i] , specifiedTargetIndicators[i]);
            }
        }
    }

    void Start()
    {
        // Depends on Awake having already set dragger, which Unity runs before Start on the same
        // object.
        dragger.OnBeginDragAction += OnPick;
    }

    public void AddSpecifiedTarget(Collider2D target , Transform indicator = null)
    {
        if (target != null)
        {
            specifiedTargets.Add(target);
        }

        if (indicator != null)
        {
            _specifiedTargetsIndicator.Add(target , indicator);  
        }
    }

    public void RemoveSpecifiedTarget(GameObject obj , bool destory = true)
    {
        Collider2D col = obj.GetComponent<Collider2D>();
        RemoveSpecifiedTarget(col , destory);
    }

    public void RemoveSpecifiedTarget(Collider2D target , bool destory = true)
    {
        if (target == null)
        {
            return;
        }

        specifiedTargets.Remove(target);
        // Counts every call with a non-null target, including one that was not in the list.
        removedSpecifiedTargetCount ++;

        if (_specifiedTargetsIndicator.ContainsKey(target))
        {
            _specifiedTargetsIndicator.Remove(target); 
        }

        // By default the target's whole GameObject is destroyed, not just its collider.
        if (destory)
        {
            GameObject.Destroy(target.gameObject);
        }
    }

    public int targetCount()
    {
        return specifiedTargets.Count;
    }


    protected void SetIndicatorVisiable(bool visible)
    {
        // Only targets still in the list are toggled, and targets without an indicator are
        // skipped.
        foreach (Collider2D col in specifiedTargets)
        {
            if (_specifiedTargetsIndicator.ContainsKey(col))
            {
                _specifiedTargetsIndicator[col].gameObject.SetActive(visible);
            }
        }
    }

    public void HideTargetIndicator(GameObject targetGameObject)
    {
        Collider2D col = targetGameObject.GetComponent<Collider2D>();
        HideTargetIndicator(col);
    }

    public void HideTargetIndicator(Collider2D target)
    {
        // Hides one indicator, for example after a target has been used. The next pick shows it
        // again through SetIndicatorVisiable(true).
        if (_specifiedTargetsIndicator.ContainsKey(target))
        {
            _specifiedTargetsIndicator[target].gameObject.SetActive(false);
        }   
    }

    protected void OnPick(SpriteDrag drag)
    {
        callBack.OnPickEvent.Invoke(drag.gameObject);
        SetIndicatorVisiable(true);
    }

    protected void OnHover(Collider2D[] cols)
    {
        OnTouchMove(cols);
    }

    protected void OnHover(GameObject go)
    {
    }

    protected void OnDrop(GameObject go)
    {
    }

    void OnTouchMove(Collider2D[] cols)
    {
        // The first collider in cols that is a specified target wins, so when two targets overlap,
        // the order of cols decides.
        Collider2D candidate = null;
        foreach (Collider2D col in cols)
        {
            if (IsSpecifiedTarget(col))
            {
                candidate = col;
                break;
            }
        }

        // Enter fires when nothing was hovered or when the candidate changed. Moving straight from
        // one target to another raises enter on the new one with no exit for the old one. A move
        // over no target changes nothing here.
        if (candidate)
        {
            if (_hoveringCollider == null)
            {
                _hoveringCollider = candidate;
                callBack.OnHoverEnterEvent.Invoke(dragger.gameObject, candidate.gameObject);
                Debug.Log("OnHoverEnterEvent"); 
            }
            else if (_hoveringCollider == candidate)
            {
                callBack.OnHoverInEvent.Invoke(dragger.gameObject, candidate.gameObject); 
            }
            else
            {
                _hoveringCollider = candidate;
                callBack.OnHoverEnterEvent.Invoke(dragger.gameObject, candidate.gameObject);
                Debug.Log("OnHoverEnterEvent"); 
            }
        }
    }

    protected void OnHoverOut()
    {
        // With a hovered target, this raises exit once and clears it. Later calls fall to the else
        // branch and raise OnHoverOutEvent on every call.
        if (_hoveringCollider != null)
        {
            callBack.OnHoverExitEvent.Invoke(dragger.gameObject, _hoveringCollider.gameObject);
            _hoveringCollider = null;
            Debug.Log("OnHoverExitEvent");
        }
        else
        {
            callBack.OnHoverOutEvent.Invoke(dragger.gameObject); 
        }
    }

    protected void OnDrop(Collider2D[] cols)
    {
        // Hover state is reset first, so the next drag starts with a fresh enter event.
        _isInTargetArea = false;
        _hoveringCollider = null;

        callBack.OnDropEvent.Invoke(dragger.gameObject);
        SetIndicatorVisiable(false);
        // Only the first specified target found in cols raises OnDropInEvent.
        foreach (Collider2D col in cols)
        {
            if (IsSpecifiedTarget(col))
            {
                callBack.OnDropInEvent.Invoke(dragger.gameObject , col.gameObject);
                Debug.Log("OnDropInEvent"); 
                break;
            } 
        }

        if (cols.Length == 0)
        {
            callBack.OnDropOutEvent.Invoke(dragger.gameObject);
            Debug.Log("OnDropOutEvent"); 
        }
    }

    public void StopDragState()
    {
    }

    public void BackPosition()
    {
    }

    /// <summary>
    /// A linear scan using Unity's object equality, which amounts to a Contains check over
    /// specifiedTargets.
    /// </summary>
    protected bool IsSpecifiedTarget(Collider2D col)
    {
        bool found = false;
        foreach (Collider2D specifiedTarget in specifiedTargets)
        {
            if (col == specifiedTarget)
            {
                found = true;
                break;
            }
        }
        return found;
    }
}
