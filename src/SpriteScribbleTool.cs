/*
 * Paints onto one or more RenderTexturePainter surfaces with a dragged tool. The task finishes
 * when every surface's PaintCompleteChecker reports enough coverage. Each drag step feeds the
 * trigger's screen position to each painter and its checker together. Drag end stops the stroke.
 * Completion stops dragging, sends the tool back and fires onComplete at once. Start must run
 * first to pair each painter with its checker.
 */
using System;
using UnityEngine;

public class SpriteScribbleTool : MonoBehaviour
{
    public Sprite usedSprite;
    public RenderTexturePainter[] painters;
    public Action onComplete;
    public Action<float> onProgress;
    public float checkOverRate = 0.9f;
    public GameObject tip;
    public GameObject draggingTip;

    [Header("Sound Effect")] public string startDragSoundPath;
    public string dragingToolSoundPath;

    PaintCompleteChecker[] m_checkers;
    SpriteDrag m_drag;
    Sprite m_default;
    SpriteRenderer m_render;

    // Start is called before the first frame update
    void Start()
    {
        m_drag = GetComponent<SpriteDrag>();
        m_render = GetComponent<SpriteRenderer>();
        m_default = m_render.sprite;
        m_drag.OnDragAction += OnDragAction;
        m_drag.OnBeginDragAction += OnBeginDragAction;
        m_drag.OnEndDragAction += OnEndDragAction;

        // m_checkers is indexed in parallel with painters, so every painter needs a
        // PaintCompleteChecker on the same object.
        m_checkers = new PaintCompleteChecker[painters.Length];
        for (int i = 0; i < painters.Length; i++)
        {
            m_checkers[i] = painters[i].GetComponent<PaintCompleteChecker>();
        }
    }

    private void OnBeginDragAction(SpriteDrag obj)
    {
        if (tip)
        {
            tip.SetActive(false);
        }

        if (draggingTip)
        {
            draggingTip.SetActive(true);
        }

        if (usedSprite)
        {
            m_render.sprite = usedSprite;
        }

        if (!string.IsNullOrEmpty(startDragSoundPath))
        {
            AudioManager.Instance.PlaySoundEffect(startDragSoundPath);
        }

        if (!string.IsNullOrEmpty(dragingToolSoundPath))
        {
            AudioManager.Instance.PlayMusic(dragingToolSoundPath, 1, true, true);
        }
    }

    private void OnDragAction(SpriteDrag obj)
    {
        var trigger = obj.triggerPos ? obj.triggerPos : obj.dragTarget;
        // Positions are passed in screen space via Camera.main, which must exist while dragging.
        var pos = Camera.main.WorldToScreenPoint(trigger.position);
        // Starts true, so the task finishes only if no checker is below checkOverRate; with no
        // painters it finishes on the first drag step.
        var isOver = true;
        float progress = 0;
        for (int i = 0; i < painters.Length; i++)
        {
            painters[i].Drawing(pos, null, false);
            m_checkers[i].Drawing(pos, null);
            if (m_checkers[i].Progress < checkOverRate)
            {
                isOver = false;
            }

            progress += m_checkers[i].Progress;
        }

        if (isOver)
        {
            OnOver();
        }
        else if (onProgress != null)
        {
            // Average coverage shifted by 1 - checkOverRate. Checkers at 0.5 and 0.7 with rate 0.9
            // give 0.6 + 0.1 = 0.7.
            onProgress.Invoke((progress / painters.Length) + (1 - checkOverRate));
        }
    }

    void OnOver()
    {
        for (int i = 0; i < painters.Length; i++)
        {
            painters[i].EndDraw();
            m_checkers[i].EndDraw();
        }

        if (!string.IsNullOrEmpty(dragingToolSoundPath))
        {
            AudioManager.Instance.StopMusicByPath(dragingToolSoundPath);
        }

        m_drag.canDrag = false;

        m_drag.EndDragAndBackPosition();

        m_drag.transform.localScale = Vector3.one;


        m_render.sprite = m_default;
        if (draggingTip)
        {
            draggingTip.SetActive(false);
        }

        if (onComplete != null)
        {
            // Fires immediately, without waiting for the tool's return.
            onComplete.Invoke();
        }
    }

    void OnEndDragAction(SpriteDrag obj)
    {
        m_render.sprite = m_default;
        for (int i = 0; i < painters.Length; i++)
        {
            painters[i].EndDraw();
            m_checkers[i].EndDraw();
        }

        if (!string.IsNullOrEmpty(dragingToolSoundPath))
        {
            AudioManager.Instance.StopMusicByPath(dragingToolSoundPath);
        }
    }
}
