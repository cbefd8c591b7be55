/*
 * Moves effectTarget into place on screen. Start computes a world target from targetType and
 * targetOffset, derives a start point from appearDirection and appearOffset, and parks the object
 * there. show tweens it to the target, optionally overshooting and settling back, and disAppear
 * tweens it to a point picked by disAppearType. Both report through the base's showEnd and
 * disAppearEnd, whose OnShowEnd and OnDisAppearEnd are relayed in Start to the UnityEvents in
 * callBack. Both positions are computed once in Start, so moving the object later does not change
 * where show and disAppear go.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.Events;

/// <summary>
/// 界面上物体的出现效果
/// </summary>
public class UIEffect : Effect
{
    public enum TargetType
    {
        None = 0,
        CURRENT,
        CENTER,
        TOP,
        BOTTOM,
        LEFT,
        RIGHT,
        TOP_LEFT,
        TOP_RIGHT,
        BOTTOM_LEFT,
        BOTTOM_RIGHT,
    }

    public enum AppearDirection
    {
        None = 0,
        Left,
        Right,
        Center,
        Up,
    }

    /// <summary>
    /// UnityEvents that can be wired in the Inspector; they fire after the show tween and after the
    /// disappear tween end.
    /// </summary>
    public UIEffectCallBack callBack = new UIEffectCallBack();

    public enum DisAppearType
    {
        None = 0,//消失的时候什么动作也没有
        AppearPoint,//消失的时候正常返回原来的出现位置
        OppositeAppearPoint,//消失的时候直接走到出现位置的另一端
    }
    public DisAppearType disAppearType = DisAppearType.AppearPoint;

    /// <summary>
    /// Active state given to the object once it has disappeared, used only when
    /// disAppearAffterEffect is set. The default false hides it.
    /// </summary>
    public bool disappearActive = false;
    /// <summary>
    /// World-unit shift added to the target, multiplied by the parent's x scale in
    /// getTargetPosition.
    /// </summary>
    public Vector2 targetOffset = Vector2.zero;

    public AppearDirection appearDirection = AppearDirection.Left;
    /// <summary>
    /// World distance between start and target. For example, with Left, an offset of 1 and a target
    /// x of 2, the object starts at x 1.
    /// </summary>
    public float appearOffset = 1;

    public Ease easeShow = Ease.InBack;

    public Ease easeDisappear;

    public float tweenTime = 0.5f;
    public float tweenTimeDisappear = 0.5f;

    public TargetType targetType;

    public bool showMoveBackEffect = false; //显示时移动多一段距离..

    public bool disAppearAffterEffect = true; //消失完成之后效果结束..

    public AudioClip showSound;
    public AudioClip disappearSound;

    /// <summary>
    /// Derived classes read these two positions through the protected getters.
    /// </summary>
    private Vector3 m_targetPos;
    protected Vector3 targetPos
    {
        get { return m_targetPos; }
    }
    private Vector3 m_appearPos;
    protected Vector3 appearPos
    {
        get { return m_appearPos; }
    }
    protected override void Start()
    {
        if (effectTarget == null) effectTarget = transform;
        m_targetPos = getTargetPosition();
        m_appearPos = getAppearPosition(m_targetPos);

        // Placing the object at the start point right away keeps it from showing at its target
        // before show runs.
        effectTarget.position = m_appearPos;
        if (autoShow)
        {
            delayShow(delay);
        }
        OnShowEnd += onDidShow;
        OnDisAppearEnd += onDidDisappear;
    }

    /// <summary>
    /// 根据目标位置计算出现位置
    /// </summary>
    private Vector3 getAppearPosition(Vector3 targetPos)
    {
        Vector3 appearPos = targetPos;
        switch (appearDirection)
        {
            case AppearDirection.Left:
                appearPos.x = targetPos.x - appearOffset;
                break;
            case AppearDirection.Right:
                appearPos.x = targetPos.x + appearOffset;
                break;
            case AppearDirection.Center:
                // Center ignores both the target and appearOffset and starts at world x 0, y 0,
                // keeping z. None keeps the start equal to the target, so show has no distance to
                // travel.
                appearPos.x = 0;
                appearPos.y = 0;
                break;
            case AppearDirection.Up:
                appearPos.y = targetPos.y + appearOffset;
                break;
        }
        return appearPos;
    }

    /// <summary>
    /// 获取目标位置
    /// </summary>
    private Vector3 getTargetPosition()
    {
        // None and CURRENT both keep the object's current position.
        Vector3 target = effectTarget.position;
        switch (targetType)
        {
            case TargetType.CURRENT:
                target = effectTarget.position;
                break;
            case TargetType.CENTER:
                target = Native2dScreenUtil.GetScreenCenter();
                break;
            case TargetType.TOP:
                target = Native2dScreenUtil.GetScreenTopCenter();
                break;
            case TargetType.BOTTOM:
                target = Native2dScreenUtil.GetScreenBottomCenter();
                break;
            case TargetType.LEFT:
                target = Native2dScreenUtil.GetScreenMiddleLeft();
                break;
            case TargetType.RIGHT:
                target = Native2dScreenUtil.GetScreenMiddleRight();
                break;
            case TargetType.TOP_LEFT:
                target = Native2dScreenUtil.GetScreenTopLeft();
                break;
            case TargetType.TOP_RIGHT:
                target = Native2dScreenUtil.GetScreenTopRight();
                break;
            case TargetType.BOTTOM_LEFT:
                target = Native2dScreenUtil.GetScreenBottomLeft();
                break;
            case TargetType.BOTTOM_RIGHT:
                target = Native2dScreenUtil.GetScreenBottomRight();
                break;
        }

        // The parent's x scale alone scales both axes. For example, a parent scale of 0.5 and
        // targetOffset (100, 40) shift the target by (50, 20).
        float scale = 1;
        if(transform.parent)
        {
            scale = transform.parent.localScale.x;
        }

        target.x = target.x + targetOffset.x*scale;
        target.y = target.y + targetOffset.y*scale;
        // z always comes from the object itself, whatever depth the screen helper returns.
        target.z = effectTarget.position.z;
        return target;
    }

    public override void show()
    {
        AudioManager.Instance.PlaySoundEffect(this.showSound);
        if (showMoveBackEffect)
        {
            // After the eased move, it goes 10% past the target along its approach in 0.2 s, then
            // back in 0.1 s. For example, appearing at (0,0) with a target of (10,0) overshoots to
            // (11,0), and the show takes tweenTime + 0.3 s.
            Vector3 offset = m_targetPos - m_appearPos;
            Vector3 overshootPos = m_targetPos + new Vector3(offset.x*0.1f, offset.y*0.1f);
            Sequence sequence = DOTween.Sequence();
            sequence.Append(effectTarget.DOMove(m_targetPos, tweenTime).SetEase(easeShow));
            sequence.Append(effectTarget.DOMove(overshootPos, 0.2f));
            sequence.Append(effectTarget.DOMove(m_targetPos, 0.1f));
            sequence.Play().OnComplete(() => 
            {
                showEnd();
            });
        }
        else
        {
            effectTarget.DOMove(m_targetPos, tweenTime).SetEase(easeShow).OnComplete(() =>
            {
                showEnd();
            });
        }
        
    }

    public override void disAppear()
    {      
        AudioManager.Instance.PlaySoundEffect(this.disappearSound);
        Vector3 disPos = getDisAppearPosition(m_appearPos, m_targetPos);
        effectTarget.DOMove(disPos, tweenTimeDisappear).SetEase(easeDisappear).OnComplete(delegate()
        {
            if(disAppearAffterEffect)
            {
                // The active state is applied before disAppearEnd, so listeners already see the
                // final state.
                effectTarget.gameObject.SetActive(disappearActive);
            }
            disAppearEnd();
        });
    }

    /// <summary>
    /// 获取消失的位置
    /// </summary>
    private Vector3 getDisAppearPosition(Vector3 appearPos, Vector3 targetPos)
    {
        // With None the object stays where it is, but the tween still runs for tweenTimeDisappear
        // and completion still fires.
        Vector3 disPos = effectTarget.position;
        switch (disAppearType)
        {
            case DisAppearType.AppearPoint:
                disPos = appearPos;
                break;
            case DisAppearType.OppositeAppearPoint:
                // Mirrors the start point through the target. For example, appearing at (-1,0)
                // with a target of (0,0) leaves to (1,0).
                Vector3 direction = targetPos - appearPos;
                disPos = targetPos + direction;
                break;
        }
        return disPos;
    }

    void onDidShow()
    {
        callBack.onDidShow.Invoke();
    }
    void onDidDisappear()
    {
        callBack.onDidDisappear.Invoke();
    }

    [System.Serializable]
    public class UIEffectCallBack
    {
        public UnityEvent onDidShow = new UnityEvent();
        public UnityEvent onDidDisappear = new UnityEvent();
    }

}
