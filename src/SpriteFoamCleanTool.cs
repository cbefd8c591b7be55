/*
 * Turns a draggable tool into an eraser for foam placed by a SpriteFoamTool. Each drag step caps
 * the tool's local height and removes foam within triggerRadius of the trigger point. Once no foam
 * is left, Over ends the task and sends the tool back. When that return finishes,
 * OnTweenBackAction fires onComplete. Start must run first to subscribe the handlers and capture
 * the default sprite.
 */
using System;
using UnityEngine;

public class SpriteFoamCleanTool : MonoBehaviour
{
    public Sprite used;
    public ParticleSystem dragParticle;
    public SpriteFoamTool foamTool;
    public float triggerRadius = 0.5f;
    public Action onComplete;
    public GameObject tip;
    public GameObject draggingTip;

    /// <summary>
    /// Upper limit on the drag target's local y; higher positions are pulled down on every drag
    /// step.
    /// </summary>
    public float maxY;


    [Header("Sound Effect")] public string startDragSoundPath;
    public string dragingToolSoundPath;
    public string startDragSoundTipPath;

    protected SpriteDrag m_drag;
    private int m_count;
    private bool m_isOver;
    private Sprite m_default;
    private SpriteRenderer m_render;

    // Start is called before the first frame update
    private void Start()
    {
        m_drag = GetComponent<SpriteDrag>();
        m_drag.OnTweenBackAction += OnTweenBackAction;
        m_drag.OnDragAction += OnDragAction;
        m_drag.OnBeginDragAction += OnBeginDragAction;
        m_drag.OnEndDragAction += OnEndDragAction;

        if (m_drag.dragTarget)
        {
            m_render = m_drag.dragTarget.GetComponent<SpriteRenderer>();
        }
        else
        {
            m_render = transform.GetComponent<SpriteRenderer>();
        }

        // Requires a SpriteRenderer on the drag target, or on this object when no target is set.
        m_default = m_render.sprite;
    }

    private void OnTweenBackAction(SpriteDrag obj)
    {
        if (m_isOver && onComplete != null)
        {
            onComplete.Invoke();
        }

        m_render.sprite = m_default;
    }

    protected virtual void OnDragAction(SpriteDrag obj)
    {
        var pos = obj.dragTarget.localPosition;
        if (pos.y > maxY)
        {
            pos.y = maxY;
        }

        obj.dragTarget.localPosition = pos;

        // The optional triggerPos is the erasing point; without it, the drag target's own position
        // is used.
        var trigger = obj.triggerPos ? obj.triggerPos : obj.dragTarget;
        foamTool.RemoveFoam(trigger.position, triggerRadius);
        // IsCleanOver only checks that no foam remains, so the task also ends at once if foamTool
        // holds none yet. RemoveFoam relies on foamTool.Init having run.
        if (foamTool.IsCleanOver())
        {
            Over();
        }
    }

    protected void Over()
    {
        if (!string.IsNullOrEmpty(dragingToolSoundPath))
        {
            AudioManager.Instance.StopMusicByPath(dragingToolSoundPath);
        }

        m_drag.canDrag = false;
        // Set before the return starts, so OnTweenBackAction sees it and fires onComplete.
        m_isOver = true;
        m_drag.EndDragAndBackPosition();
        Destroy(GetComponent<Collider2D>());
        if (dragParticle)
        {
            dragParticle.Stop();
        }

        if (tip)
        {
            tip.SetActive(false);
        }

        if (draggingTip)
        {
            draggingTip.SetActive(false);
        }
    }

    protected virtual void OnBeginDragAction(SpriteDrag drag)
    {
        if (used)
        {
            m_render.sprite = used;
        }

        if (tip)
        {
            tip.SetActive(false);
        }

        if (draggingTip)
        {
            draggingTip.SetActive(true);
        }

        if (dragParticle)
        {
            dragParticle.Play();
        }

        if (!string.IsNullOrEmpty(startDragSoundPath))
        {
            AudioManager.Instance.PlaySoundEffect(startDragSoundPath);
        }

        if (!string.IsNullOrEmpty(dragingToolSoundPath))
        {
            AudioManager.Instance.PlayMusic(dragingToolSoundPath, 1, true, false);
        }

        if (!string.IsNullOrEmpty(startDragSoundTipPath))
        {
            AudioManager.Instance.PlayMusic(startDragSoundTipPath, 1, false, false);
        }
    }

    protected virtual void OnEndDragAction(SpriteDrag drag)
    {
        if (!string.IsNullOrEmpty(dragingToolSoundPath))
        {
            AudioManager.Instance.StopMusicByPath(dragingToolSoundPath);
        }

        if (draggingTip)
        {
            draggingTip.SetActive(false);
        }

        if (dragParticle)
        {
            dragParticle.Stop();
        }
    }
}
