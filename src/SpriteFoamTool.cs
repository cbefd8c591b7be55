/*
 * Lets the player spread foam with a dragged tool; a separate cleaning tool removes it again
 * through RemoveFoam. Init loads check points from ScribbleCheckData. While dragging, AddFoam
 * spawns one foam per nearby point, keyed in foamsDictionary, until the filled share reaches
 * addFoamCompleteRate; that ends the drag and sends the tool back. RemoveFoam and IsCleanOver read
 * the same dictionary, so Init must run before any of them.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class SpriteFoamTool : MonoBehaviour
{
    public Sprite used;
    public Transform foamPrefab;
    public Transform foamAddContainer;
    public ScribbleCheckData checkData;
    public Action onComplete;
    public Action<float> onProgress;
    /// <summary>
    /// Share of check points that must hold foam to finish. For example, 0.9 with 20 points
    /// finishes on the 18th foam.
    /// </summary>
    [Range(0, 1)] public float addFoamCompleteRate = 0.9f;
    public float randomOffset = 0.25f;
    public float randomScale = 0.5f;
    public GameObject tip;
    public GameObject draggingTip;

    [Header("Sound Effect")] public string addFoamSoundPath;
    public string removeFoamSoundPath;
    public string startDragSoundPath;
    public string dragingToolSoundPath;
    public string startDragSoundTipPath;

    private List<Vector2> foamZonePoints;
    /// <summary>
    /// Foam per check point, keyed by its "x-y" string, so points with equal coordinates share one
    /// entry.
    /// </summary>
    private Dictionary<string, Transform> foamsDictionary;
    private bool m_isOver;
    private ScribbleCheckData m_checkData;
    private SpriteDrag m_Drager;
    private Sprite m_default;
    private SpriteRenderer m_render;

    // Start is called before the first frame update
    void Start()
    {
        m_Drager = GetComponent<SpriteDrag>();
        m_Drager.OnBeginDragAction += OnBeginDragAction;
        m_Drager.OnDragAction += OnDragAction;
        m_Drager.OnEndDragAction += OnEndDragAction;
        m_Drager.OnTweenBackAction += OnTweenBackAction;

        if (m_Drager.dragTarget)
        {
            m_render = m_Drager.dragTarget.GetComponent<SpriteRenderer>();
        }
        else
        {
            m_render = transform.GetComponent<SpriteRenderer>();
        }

        m_default = m_render.sprite;


        if (checkData)
        {
            // Without checkData, Init must be called from outside before dragging, because the
            // drag handlers read foamZonePoints and foamsDictionary.
            Init(checkData);
        }
    }

    private void OnTweenBackAction(SpriteDrag obj)
    {
        if (m_isOver && onComplete != null)
        {
            onComplete.Invoke();
        }

        m_render.sprite = m_default;
    }

    public void Init(ScribbleCheckData data)
    {
        m_checkData = data;
        foamZonePoints = m_checkData.checkPoints;
        foamsDictionary = new Dictionary<string, Transform>();
        m_isOver = false;
        m_Drager.canDrag = true;
    }

    private void OnBeginDragAction(SpriteDrag obj)
    {
        if (!string.IsNullOrEmpty(startDragSoundPath))
        {
            AudioManager.Instance.PlaySoundEffect(startDragSoundPath);
        }

        if (!string.IsNullOrEmpty(dragingToolSoundPath))
        {
            AudioManager.Instance.PlayMusic(dragingToolSoundPath, 1, true, true);
        }

        if (!string.IsNullOrEmpty(startDragSoundTipPath))
        {
            AudioManager.Instance.PlayMusic(startDragSoundTipPath, 1, false, false);
        }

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
    }

    private void OnDragAction(SpriteDrag obj)
    {
        if (m_isOver)
        {
            return;
        }

        var trigger = obj.triggerPos ? obj.triggerPos : obj.dragTarget;
        AddFoam(trigger.position);
    }

    private void OnEndDragAction(SpriteDrag obj)
    {
        if (!string.IsNullOrEmpty(dragingToolSoundPath))
        {
            AudioManager.Instance.StopMusicByPath(dragingToolSoundPath);
        }

        m_render.sprite = m_default;

        if (draggingTip)
        {
            draggingTip.SetActive(false);
        }
    }

    private void AddFoam(Vector3 worldPos)
    {
        if (foamAddContainer == null)
        {
            return;
        }

        // Moved into the container's local space, where the check points are compared.
        var foamPos = foamAddContainer.InverseTransformPoint(worldPos);
        if (!m_isOver)
        {
            for (int i = 0; i < foamZonePoints.Count; i++)
            {
                var p = foamZonePoints[i];
                var key = p.x + "-" + p.y;
                // A point gets foam only once, and only when the trigger is closer than gridSize.x
                // * 0.01. Several points can fill in one call.
                if (!foamsDictionary.ContainsKey(key) && Vector2.Distance(foamPos, p) < m_checkData.gridSize.x * 0.01f)
                {
                    var foam = GameObject.Instantiate(foamPrefab);
                    foam.parent = foamAddContainer;
                    foam.localScale = Vector3.zero;
                    // Z becomes more negative with each child in the container: with four children
                    // after parenting, z is -0.04.
                    foam.localPosition = new Vector3(p.x + UnityEngine.Random.Range(-randomOffset, randomOffset),
                        p.y + UnityEngine.Random.Range(-randomOffset, randomOffset),
                        -foamAddContainer.childCount * 0.01f);

                    // Grows from zero over 0.3 seconds to the prefab's x scale plus a random
                    // amount within ±randomScale, the same value on all axes.
                    foam.DOScale(foamPrefab.localScale.x + UnityEngine.Random.Range(-randomScale, randomScale), 0.3f);
                    foamsDictionary[key] = foam;

                    if (!string.IsNullOrEmpty(addFoamSoundPath))
                    {
                        AudioManager.Instance.PlaySoundEffect(addFoamSoundPath);
                    }

                    var rate = (float) foamsDictionary.Count / m_checkData.checkPoints.Count;
                    if (rate >= addFoamCompleteRate)
                    {
                        if (!string.IsNullOrEmpty(dragingToolSoundPath))
                        {
                            AudioManager.Instance.StopMusicByPath(dragingToolSoundPath);
                        }

                        // Finishing disables dragging, resets scale and sprite, and sends the tool
                        // back; onComplete waits for OnTweenBackAction.
                        m_Drager.canDrag = false;
                        m_Drager.transform.localScale = Vector3.one;
                        m_isOver = true;

                        m_render.sprite = m_default;

                        if (draggingTip)
                        {
                            draggingTip.SetActive(false);
                        }

                        m_Drager.EndDragAndBackPosition();

                        // Returning here skips the progress report below for the final foam.
                        return;
                    }
                }
            }
        }

        if (onProgress != null)
        {
            // Offset by 1 - addFoamCompleteRate so progress reaches 1 at the threshold. With rate
            // 0.9, 9 of 20 gives 0.45 + 0.1 = 0.55, and 18 of 20 gives 1.0.
            onProgress.Invoke((float) foamsDictionary.Count / m_checkData.checkPoints.Count + (1 - addFoamCompleteRate));
        }
    }

    public void RemoveFoam(Vector3 worldPos, float radius)
    {
        var foamPos = foamAddContainer.InverseTransformPoint(worldPos);

        for (int i = 0; i < foamZonePoints.Count; i++)
        {
            var p = foamZonePoints[i];
            var key = p.x + "-" + p.y;
            // The entry is removed at once while the foam object shrinks away.
            if (foamsDictionary.ContainsKey(key) && Vector2.Distance(foamPos, p) < radius)
            {
                RemoveFoarmAnim(foamsDictionary[key]);
                foamsDictionary.Remove(key);
            }
        }

        if (onProgress != null)
        {
            // Reports the cleaned share. For example, 20 points with 5 foams left gives 0.75.
            onProgress.Invoke(1 - (float) foamsDictionary.Count / foamZonePoints.Count);
        }
    }


    private void RemoveFoarmAnim(Transform foam)
    {
        if (!string.IsNullOrEmpty(removeFoamSoundPath))
        {
            AudioManager.Instance.PlaySoundEffect(removeFoamSoundPath);
        }

        foam.DOScale(0, 0.25f).OnComplete(() =>
        {
            Destroy(foam.gameObject);
        });
    }

    public bool IsCleanOver()
    {
        // True whenever no foam is present, including before any has been added.
        return foamsDictionary.Count == 0;
    }
}
