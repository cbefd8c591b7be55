/*
 * Responds to a sibling SpriteDrag. A drag start swaps in usedSprite, shows the dragging tip,
 * starts particles and sounds, and records the start position. Each drag step keeps the target
 * inside dragZone and raises onDragMove when it has moved far enough. A drag end undoes the visual
 * and sound changes. m_dragPos holds the point each drag step compares against.
 */
using UnityEngine;
using UnityEngine.Events;

public class SpriteDragTool : MonoBehaviour
{
    public Sprite usedSprite;
    protected SpriteDrag m_drag;

    [SerializeField] protected UnityEvent m_onDragMove = new UnityEvent();

    public UnityEvent onDragMove
    {
        get { return m_onDragMove; }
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

    [Header("Drager Settting")] public Collider2D dragZone;
    /// <summary>
    /// Minimum world distance between two consecutive drag callbacks for onDragMove to fire.
    /// </summary>
    public float moveDistance = 0.02f;

    private Vector2 m_dragPos;
    private Sprite m_defaultSprite;
    private SpriteRenderer m_sr;
    // Start is called before the first frame update
    protected virtual void Start()
    {
        m_drag = GetComponent<SpriteDrag>();
        m_drag.OnBeginDragAction += OnBeginDragAction;
        m_drag.OnEndDragAction += OnEndDragAction;
        m_drag.OnDragAction += OnDragAction;
    }

    protected virtual void OnDragAction(SpriteDrag drag)
    {
        if (dragZone)
        {
            // Clamps to the collider's world-space axis-aligned bounds, so a rotated or non-box
            // zone clamps to its enclosing rectangle.
            var pos = m_drag.dragTarget.position;
            var bound = dragZone.bounds;
            pos.x = Mathf.Clamp(pos.x, bound.min.x, bound.max.x);
            pos.y = Mathf.Clamp(pos.y, bound.min.y, bound.max.y);
            m_drag.dragTarget.position = pos;
        }

        var targetPos = m_drag.dragTarget.position;
        var dragPos = new Vector2(targetPos.x, targetPos.y);
        // Distance is measured from the previous callback, not from the drag start. With
        // moveDistance 0.02, a step from (0,0) to (0.03,0) fires, while repeated steps of 0.01
        // never do.
        if (Vector2.Distance(dragPos, m_dragPos) > moveDistance)
        {
            m_onDragMove.Invoke();
        }

        m_dragPos = dragPos;
    }

    protected virtual void OnBeginDragAction(SpriteDrag drag)
    {
        // The renderer and its sprite are read at each drag start, so the sprite showing at that
        // moment is the one restored at drag end.
        m_sr = m_drag.dragTarget.GetComponent<SpriteRenderer>();

        if (m_sr)
        {
            m_defaultSprite = m_sr.sprite;
        }

        if (usedSprite && m_sr)
        {
            m_sr.sprite = usedSprite;
        }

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

        // Seeds the comparison point; the Vector3 position converts to Vector2, dropping z.
        m_dragPos = m_drag.dragTarget.position;
    }

    protected virtual void OnEndDragAction(SpriteDrag drag)
    {
        if (usedSprite && m_sr)
        {
            m_sr.sprite = m_defaultSprite;
        }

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
    }

    /// <summary>
    /// Before the first drag m_sr is null, so only the particle, tip and sound cleanup has effect.
    /// </summary>
    private void OnDisable()
    {
        OnEndDragAction(null);
    }
}
