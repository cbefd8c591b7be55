/*
 * Gates use of a tool. Start hooks DragValidCheck into UGUIDrag's validation event, or, with no
 * UGUIDrag, hooks OnTouch into UITouchScale's touch-down. DragValidCheck returns touchEnable as
 * the verdict, shakes the tool when it is disabled, and for click tools fires OnClickToolClick and
 * rejects the drag. SetComplete marks the tool complete and usable, and _isComplete is never
 * cleared in this class.
 */
using UnityEngine;
using DG.Tweening;

/// <summary>
/// 操作(拖拽)工具完成验证(与UIDragCheckControl组合使用)
/// </summary>
public class UIToolCompleteCheck : MonoBehaviour 
{
    public bool touchEnable = true; //是否允许操作工具
    public bool touchEnableAnimation = true; //是否允许操作工具后需要播放动画...(比如抖动,单击播放动画)
    public bool clickTool = false; //是否单击工具 单击工具完成
    public UnityEngine.Events.UnityEvent OnClickToolClick = new UnityEngine.Events.UnityEvent();

    UGUIDrag _drag;
    bool _couldUse = false;

    bool _isComplete;

    Vector3 _baseScale;

    public bool Complete
    {
        get
        {
            return _isComplete;
        }
    }

    public bool CouldUse
    {
        get
        {
            return _couldUse;
        }
        set
        {
            _couldUse = value;
        }
    }

    /// <summary>
    /// Starting above the 0.01 s threshold lets the first click fire at once.
    /// </summary>
    float _clickDeltaTime = 0.2f;

    /// <summary>
    /// 拖拽工具有效
    /// </summary>
    bool DragValidCheck(UnityEngine.EventSystems.PointerEventData data)
    {
        // With touchEnableAnimation off there is no shake and no click handling, and the result is
        // just touchEnable.
        if(touchEnableAnimation)
        {
            if (!touchEnable)
            {
                ShakeAnimation();
            }
            else
            {
                if (clickTool)
                {
                    OnClick();
                    // Returning false keeps the click from also starting a drag.
                    return false;
                }
            }
        }

        return touchEnable;
    }

    //禁用状态 震动表示无效操作
    void ShakeAnimation()
    {
        RectTransform rect = transform.GetComponent<RectTransform>();
        // A shake still running ends first, so each one starts and ends where the tool rests.
        rect.DOKill(true);
        // Shakes for 0.5 s with strength 10, vibrato 20 and randomness 40.
        rect.DOShakeAnchorPos(0.5f,10,20,40);
    }

    void OnClick()
    {
        // Each call adds one frame's deltaTime, and the counter resets after firing. A call fires
        // only once the sum passes 0.01 s, which one 60 fps frame (about 0.016 s) already exceeds.
        _clickDeltaTime = _clickDeltaTime + Time.deltaTime;
        if (_clickDeltaTime > 0.01f)
        {
            OnClickToolClick.Invoke();
            _clickDeltaTime = 0.0f;
            TouchScale();
        }

    }

    //单击时的放大缩小效果,根据缓动的值取计算放大倍数..
    private void TouchScale()
    {
        float duration = 0.4f; //表现动画..
        float strength = 0.2f; //缓动强度..

        Sequence shakeObj = DOTween.Sequence();
        // Grows 20% over 0.2 s, then returns to the scale cached in Start over 0.2 s.
        shakeObj.Append(transform.DOScale(_baseScale * (1 + strength), duration / 2));
        shakeObj.Append(transform.DOScale(_baseScale, duration / 2));
        shakeObj.Play();
    }

    // Use this for initialization
    void Start ()
    {
        _drag = GetComponent<UGUIDrag>();

        if (_drag != null)
        {
            _drag.DragValidCheckEvent += DragValidCheck;
        }
        else
        {
            UITouchScale touch = GetComponent<UITouchScale>();
            if(touch != null)
            {
                // Without UGUIDrag only the disabled-state shake applies, and clicks are not
                // routed to OnClick.
                touch.onTouchDown.AddListener(OnTouch);
            }
        }

        _baseScale = this.transform.localScale;
	}
	
    /// <summary>
    /// 设置 工具拖拽生效
    /// </summary>
    /// <param name="enable"></param>
    public void SetTouchEnable(bool enable)
    {
        touchEnable = enable;
    }

    /// <summary>
    /// 设置 完成
    /// </summary>
    public void SetComplete()
    {
        OnComplete();
    }


    /// <summary>
    /// 置完成
    /// </summary>
    void OnComplete()
    {

        CouldUse = true;
        _isComplete = true;      
    }
    /// <summary>
    /// Only shakes when disabled; it never completes the tool or fires OnClickToolClick.
    /// </summary>
    public void OnTouch()
    {
        if (!touchEnable)
        {
            ShakeAnimation();
        }
    }
}
