using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

/// <summary>
/// Base of the drag tools. It passes its UGUIDrag's begin, drag, end and return on to the
/// subclass, swaps the tool's icon and plays its dragging sound while in use, and keeps the tool
/// locked until UnlockManager says it is unlocked: a locked tool does not drag, and a touch on it
/// opens the video or store popup.
/// </summary>
public abstract class BaseTool : MonoBehaviour
{
    public enum LockType
    {
        None,
        Iap,
        Video
    }

    /// <summary>
    /// The tool last used: the last one whose drag ended.
    /// </summary>
    public static BaseTool currentTool { get; set; }

    [Header("Unlock Setting")]
    public string id;

    public LockType lockType;

    public IapPopUp.IapShopType iapShopType = IapPopUp.IapShopType.Full_Level;

    /// <summary>
    /// Shown while the tool is locked.
    /// </summary>
    public GameObject lockIcon;

    [Header("Tool Setting")]
    /// <summary>
    /// The icon shown while the tool is in use, on tool_default_Image.
    /// </summary>
    public Sprite tool_used_sprite;

    public Image tool_default_Image;

    protected Sprite m_tool_default_sprite;

    /// <summary>
    /// Looping sound while dragging, by Resources path or by clip name.
    /// </summary>
    public string dragingToolSoundPath;

    public AudioClip dragingToolSound;

    protected string m_dragingToolSoundId;

    /// <summary>
    /// Keeps what the tool did when its status is reset.
    /// </summary>
    public bool keepStatus;

    /// <summary>
    /// Hints shown on the targets while the tool is dragged.
    /// </summary>
    [SerializeField]
    protected List<Transform> _draggingTips = new List<Transform>();

    [SerializeField]
    protected UnityEvent m_OnToolStart = new UnityEvent();
    [SerializeField]
    protected UnityEvent m_OnToolEnd = new UnityEvent();

    public UnityEvent onToolEnd
    {
        get { return m_OnToolEnd; }
    }

    protected UGUIDrag m_drag;

    public UGUIDrag drager
    {
        get { return m_drag; }
    }

    bool m_locked;
    Vector3 m_baseScale;
    Quaternion m_baseRotation;

    void Awake()
    {
        m_drag = GetComponent<UGUIDrag>();
        if (m_drag)
        {
            // Asked before any check that the other components add in their Start.
            m_drag.DragValidCheckEvent += CheckLock;
        }
        m_baseScale = transform.localScale;
        m_baseRotation = transform.localRotation;
        if (tool_default_Image)
        {
            m_tool_default_sprite = tool_default_Image.sprite;
        }
    }

    protected virtual void Start()
    {
        if (m_drag)
        {
            m_drag.OnBeginDragAction += OnDragToolBegin;
            m_drag.OnDragAction += OnDragTool;
            m_drag.OnEndDragAction += OnDragToolEnd;
            m_drag.OnTweenOverAction += OnDragToolTweenOver;
        }

        m_locked = lockType != LockType.None && !UnlockManager.instance.GetToolUnlockStatus(this);
        if (lockIcon)
        {
            lockIcon.SetActive(m_locked);
        }
    }

    /// <summary>
    /// A locked tool refuses the drag and opens the popup that unlocks it.
    /// </summary>
    bool CheckLock(PointerEventData eventData)
    {
        if (!m_locked)
        {
            return true;
        }
        AudioManager.Instance.PlaySoundEffect("UI/button_common");
        if (lockType == LockType.Video)
        {
            IapPopUp popUp = BasePopUp.Show<IapPopUp>("MiniIapPopup");
            popUp.shopType = iapShopType;
            popUp.SetVideoUnlockCallback(id, () =>
            {
                UnlockManager.instance.SaveToolUnlock(this);
                Unlock();
            });
        }
        else
        {
            BasePopUp.Show<IapPopUp>("IapPopUp");
        }
        return false;
    }

    /// <summary>
    /// Opens the tool for use.
    /// </summary>
    public void Unlock()
    {
        m_locked = false;
        if (lockIcon)
        {
            lockIcon.SetActive(false);
        }
    }

    public void SetDragEnable(bool enable)
    {
        if (m_drag)
        {
            m_drag.canDrag = enable;
        }
    }

    /// <summary>
    /// Lets the tool be used, or shakes it when touched, through its completion check.
    /// </summary>
    public void SetTouchEnable(bool enable)
    {
        UIToolCompleteCheck check = GetComponent<UIToolCompleteCheck>();
        if (check != null)
        {
            check.SetTouchEnable(enable);
        }
    }

    protected virtual void OnDragToolBegin(UGUIDrag drag, PointerEventData eventData)
    {
        if (tool_used_sprite != null && tool_default_Image)
        {
            tool_default_Image.sprite = tool_used_sprite;
        }
        if (!string.IsNullOrEmpty(dragingToolSoundPath))
        {
            AudioManager.Instance.PlayMusic(dragingToolSoundPath, 1, true, false);
        }
        if (dragingToolSound)
        {
            m_dragingToolSoundId = dragingToolSound.name;
            AudioManager.Instance.PlayMusic(m_dragingToolSoundId, 1, true, false);
        }
        ShowDraggingTips(true);
    }

    protected virtual void OnDragTool(UGUIDrag drag, PointerEventData eventData)
    {
    }

    protected virtual void OnDragToolEnd(UGUIDrag drag, PointerEventData eventData)
    {
        currentTool = this;
        StopSounds();
        ShowDraggingTips(false);
    }

    void ShowDraggingTips(bool show)
    {
        foreach (Transform tip in _draggingTips)
        {
            if (tip)
            {
                tip.gameObject.SetActive(show);
            }
        }
    }

    protected virtual void OnDragToolTweenOver(UGUIDrag drag)
    {
    }

    /// <summary>
    /// Stops the dragging sound.
    /// </summary>
    public void StopSounds()
    {
        if (!string.IsNullOrEmpty(dragingToolSoundPath))
        {
            AudioManager.Instance.StopMusicByPath(dragingToolSoundPath);
        }
        if (!string.IsNullOrEmpty(m_dragingToolSoundId))
        {
            AudioManager.Instance.StopMusicByPath(m_dragingToolSoundId);
        }
    }

    /// <summary>
    /// Ends any tween on the tool at its end, so a way home still ends at home, and puts its
    /// scale and rotation back.
    /// </summary>
    public void ResetAnim()
    {
        DG.Tweening.DOTween.Kill(transform, true);
        transform.localScale = m_baseScale;
        transform.localRotation = m_baseRotation;
    }

    public abstract void ResetStatus();

    public abstract void InitStatus();
}
