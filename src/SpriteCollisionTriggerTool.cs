/*
 * Drives a draggable tool's feedback from events raised by a sibling SpriteDrag. Beginning a drag
 * swaps in usedSprite, hides the shadow and idle tip, starts particles and sounds, and switches on
 * the trigger colliders; ending a drag reverses those steps. Hover reports reach OnToolHover,
 * which fires onHover only when the hovered collider belongs to cols. The m_isSendedHover flag,
 * shared with OnTweenBackAction and OnDisable, decides whether a report may fire again. Start must
 * run before any drag callback, since it subscribes the handlers and captures the default sprite.
 */
using UnityEngine;
using UnityEngine.Events;

public class SpriteCollisionTriggerTool : MonoBehaviour
{
    [SerializeField] 
    protected UnityEvent m_onHover = new UnityEvent();
    
    [SerializeField] 
    protected UnityEvent m_onBeginDrag = new UnityEvent();
    
    [SerializeField] 
    protected UnityEvent m_onEndDrag = new UnityEvent();
    
    
    public Sprite usedSprite;
    public GameObject shadow;
    public Collider2D[] cols;
    /// <summary>
    /// When true, onHover fires at most once until the flag is cleared, and the hover sound uses
    /// PlaySoundEffect instead of PlayMusic.
    /// </summary>
    public bool sendHoverOnce;
    protected SpriteDrag m_drag;
    /// <summary>
    /// Set after onHover fires and cleared only in OnTweenBackAction and OnDisable, not at drag
    /// end.
    /// </summary>
    protected bool m_isSendedHover;
    private Collider2D m_hoverCollider2D;

    protected SpriteRenderer m_render;
    /// <summary>
    /// Captured once in Start from the drag target's renderer and restored at every drag end.
    /// </summary>
    protected Sprite m_default;

    public UnityEvent onHover
    {
        get { return m_onHover; }
    }

    public UnityEvent onBeginDrag
    {
        get { return m_onBeginDrag; }
    }

    public UnityEvent onEndDrag
    {
        get { return m_onEndDrag; }
    }

    public Collider2D hoverCollider2D
    {
        get { return m_hoverCollider2D; }
    }

    public Sprite defaultSprite
    {
        get { return m_default; }
    }

    // Start is called before the first frame update
    protected virtual void Start()
    {
        // Colliders start disabled, so they can only register hovers while a drag is in progress.
        foreach (var col in cols)
        {
            if (col)
            {
                col.enabled = false;
            }
        }
        
        m_drag = GetComponent<SpriteDrag>();
        m_drag.OnBeginDragAction += OnBeginDragAction;
        m_drag.OnEndDragAction += OnEndDragAction;
        // The two strings below match the names of the OnToolHover and OnToolHoverOut methods
        // here; keep them in step if either method is renamed.
        m_drag.sendHoverEvent = true;
        m_drag.onHoverMethodName = "OnToolHover";
        m_drag.onHoverOutMethodName = "OnToolHoverOut";
        m_drag.OnTweenBackAction += OnTweenBackAction;

        if (m_drag.dragTarget == null)
        {
            m_drag.dragTarget = m_drag.transform;
        }
        
        m_render = m_drag.dragTarget.GetComponent<SpriteRenderer>();
        if (m_render)
        {
            m_default = m_render.sprite;
        }
    }

    /// <summary>
    /// Runs when the tool has returned: it shows the shadow that was hidden at drag begin and
    /// re-arms hover reporting.
    /// </summary>
    protected virtual void OnTweenBackAction(SpriteDrag obj)
    {
        if (draggingTips)
        {
            draggingTips.gameObject.SetActive(false);
        }

        if (shadow)
        {
            shadow.SetActive(true);
        }

        m_isSendedHover = false;
    }

    /// <summary>
    /// Use this for backup if want to know which collider picked up.
    /// </summary>
    /// <param name="target"></param>
    protected virtual void OnToolHover(GameObject target)
    {
    }

    /// <summary>
    /// Use this for backup if want to know which collider picked up.
    /// Will get value when OnToolHover(GameObject) not work
    /// </summary>
    /// <param name="hoverObjs"></param>
    protected virtual void OnToolHover(Collider2D[] hoverObjs)
    {
        if (sendHoverOnce && m_isSendedHover)
        {
            return;
        }

        // Only the first entry is compared, so hoverObjs must hold at least one collider.
        var hover = hoverObjs[0];
        foreach (var col in cols)
        {
            if (col && col.gameObject == hover.gameObject)
            {
                if (!string.IsNullOrEmpty(hoverSoundPath))
                {
                    // The looping path is stopped again by path in OnToolHoverOut and
                    // OnEndDragAction.
                    if (sendHoverOnce)
                    {
                        AudioManager.Instance.PlaySoundEffect(hoverSoundPath);
                    }
                    else
                    {
                        AudioManager.Instance.PlayMusic(hoverSoundPath, 1, true, false);
                    }
                }

                m_hoverCollider2D = hover;
                m_onHover.Invoke();
                m_isSendedHover = true;
                break;
            }
        }
    }

    protected virtual void OnToolHoverOut()
    {
        if (!string.IsNullOrEmpty(hoverSoundPath))
        {
            AudioManager.Instance.StopMusicByPath(hoverSoundPath);
        }

        m_hoverCollider2D = null;
    }

    protected virtual void OnBeginDragAction(SpriteDrag drag)
    {
        if (dragingParticle)
        {
            dragingParticle.Play();
        }

        if (draggingTips)
        {
            draggingTips.gameObject.SetActive(true);
        }

        if (tips)
        {
            tips.gameObject.SetActive(false);
        }

        if (!string.IsNullOrEmpty(beginDragSoundPath))
        {
            AudioManager.Instance.PlaySoundEffect(beginDragSoundPath);
        }

        if (!string.IsNullOrEmpty(draggingSoundPath))
        {
            AudioManager.Instance.PlayMusic(draggingSoundPath, 1, true, false);
        }

        if (!string.IsNullOrEmpty(startDragSoundTipPath))
        {
            AudioManager.Instance.PlayMusic(startDragSoundTipPath, 1, false, false);
        }

        foreach (var col in cols)
        {
            if (col)
            {
                col.enabled = true;
            }
        }

        if (shadow)
        {
            shadow.SetActive(false);
        }

        // The sprite swaps only when both are set, but OnEndDragAction restores m_default whenever
        // a renderer exists.
        if (m_render && usedSprite)
        {
            m_render.sprite = usedSprite;
        }

        m_onBeginDrag.Invoke();
    }

    protected virtual void OnEndDragAction(SpriteDrag drag)
    {
        if (dragingParticle)
        {
            dragingParticle.Stop();
        }

        if (draggingTips)
        {
            draggingTips.gameObject.SetActive(false);
        }

        if (!string.IsNullOrEmpty(hoverSoundPath))
        {
            AudioManager.Instance.StopMusicByPath(hoverSoundPath);
        }

        if (!string.IsNullOrEmpty(draggingSoundPath))
        {
            AudioManager.Instance.StopMusicByPath(draggingSoundPath);
        }

        foreach (var col in cols)
        {
            if (col)
            {
                col.enabled = false;
            }
        }

        // Called here so the hover sound stops and hoverCollider2D clears even if no hover-out
        // report arrived.
        OnToolHoverOut();

        if (m_render)
        {
            m_render.sprite = m_default;
        }

        m_hoverCollider2D = null;

        m_onEndDrag.Invoke();
    }


    /// <summary>
    /// Runs the full drag-end path, so disabling the object restores the sprite, stops sounds,
    /// disables colliders and invokes onEndDrag even when no drag was in progress.
    /// </summary>
    private void OnDisable()
    {
        m_isSendedHover = false;
        OnEndDragAction(null);
    }


    #region Sounds

    public string beginDragSoundPath;
    public string draggingSoundPath;
    public string hoverSoundPath;
    public string startDragSoundTipPath;

    #endregion

    #region Particle

    public ParticleSystem dragingParticle;

    #endregion

    #region Tip

    public Transform tips;
    public Transform draggingTips;

    #endregion
}
