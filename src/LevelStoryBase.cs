using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Spine.Unity;
using Bone2D;
using SoundTimeLinePlayer;

/// <summary>
/// Base of the level stories. A story plays its lines in order: each line's role plays its
/// animation (reported through OnPlayAnimationCallBack) while the voice plays with its caption. At
/// a line marked as an interaction it waits for StartNextDialogue or a touch on one of its
/// interaction touches. OnStoryEnd is raised when the last line is done, or on SkipAll.
/// </summary>
public class LevelStoryBase : MonoBehaviour
{
    /// <summary>
    /// The lines: CSV with a header row, then voice, text, role, animation, interaction (1 waits).
    /// </summary>
    public TextAsset storyData;

    public SkeletonAnimation mainSkAnimation;

    /// <summary>
    /// The roles that lines name by index.
    /// </summary>
    public GameObject[] roles = new GameObject[0];

    /// <summary>
    /// Touches that go on from an interaction line.
    /// </summary>
    public SpriteTouch[] interactionTouches = new SpriteTouch[0];

    public event Action OnStoryEnd;
    public event Action<GameObject, string> OnPlayAnimationCallBack;

    protected List<TimeLineData> m_lines = new List<TimeLineData>();
    protected int m_lineIndex;

    bool m_lineDone;
    bool m_waiting;
    bool m_skipAll;
    bool m_running;
    bool m_finished;

    protected virtual void Awake()
    {
        ReadData();
    }

    protected virtual void Start()
    {
        foreach (SpriteTouch touch in interactionTouches)
        {
            SpriteTouch t = touch;
            t.onDown.AddListener(() => OnInteraction(t));
        }
    }

    public virtual void StartStory()
    {
        m_lineIndex = 0;
        m_skipAll = false;
        m_finished = false;
        if (mainSkAnimation != null)
        {
            mainSkAnimation.timeScale = 1;
        }
    }

    protected virtual void ReadData()
    {
        m_lines.Clear();
        if (storyData == null)
        {
            return;
        }
        List<string[]> rows = CSV.Decode(storyData.text);
        for (int i = 1; i < rows.Count; i++)
        {
            string[] row = rows[i];
            if (row.Length < 5)
            {
                continue;
            }
            var data = new TimeLineData();
            data.voice = row[0];
            data.text = row[1];
            data.role = string.IsNullOrEmpty(row[2]) ? -1 : int.Parse(row[2]);
            data.animation = row[3];
            data.interaction = row[4] == "1";
            m_lines.Add(data);
        }
    }

    protected virtual IEnumerator StartDialogue()
    {
        m_running = true;
        while (m_lineIndex < m_lines.Count && !m_skipAll)
        {
            TimeLineData data = m_lines[m_lineIndex++];
            // Set before the voice, so a StartNextDialogue during the voice counts.
            m_waiting = data.interaction;
            CheckRoleAnimation(data);

            m_lineDone = string.IsNullOrEmpty(data.voice);
            if (!m_lineDone)
            {
                AudioHelper.Instance.PlaySoundEffectWithText(data.voice, data.text, true, () => m_lineDone = true);
            }
            while (!m_lineDone && !m_skipAll)
            {
                yield return null;
            }

            while (m_waiting && !m_skipAll)
            {
                yield return null;
            }
        }
        m_running = false;
        OnStoryFinish();
    }

    protected virtual void CheckRoleAnimation(TimeLineData data)
    {
        if (string.IsNullOrEmpty(data.animation))
        {
            return;
        }
        GameObject role = null;
        if (data.role >= 0 && data.role < roles.Length)
        {
            role = roles[data.role];
        }
        else if (mainSkAnimation != null)
        {
            role = mainSkAnimation.gameObject;
        }

        if (role != null)
        {
            SkeletonAnimation sk = role.GetComponent<SkeletonAnimation>();
            Armature armature = role.GetComponent<Armature>();
            if (sk != null)
            {
                sk.state.SetAnimation(0, data.animation, false);
            }
            else if (armature != null)
            {
                armature.PlayAnimation(data.animation);
            }
        }
        if (OnPlayAnimationCallBack != null)
        {
            OnPlayAnimationCallBack(role, data.animation);
        }
    }

    protected virtual void OnInteraction(SpriteTouch touch)
    {
        StartNextDialogue();
    }

    /// <summary>
    /// Goes on from the line the story waits at.
    /// </summary>
    public void StartNextDialogue()
    {
        m_waiting = false;
    }

    /// <summary>
    /// Ends the line's voice at once.
    /// </summary>
    public virtual void Skip()
    {
        Messenger.DispatchEvent("EVENT_SKIP_TEXT");
    }

    /// <summary>
    /// Ends the whole story.
    /// </summary>
    public virtual void SkipAll()
    {
        m_skipAll = true;
        Messenger.DispatchEvent("EVENT_SKIP_TEXT");
        if (!m_running)
        {
            OnStoryFinish();
        }
    }

    protected virtual void OnStoryFinish()
    {
        if (m_finished)
        {
            return;
        }
        m_finished = true;
        if (OnStoryEnd != null)
        {
            OnStoryEnd();
        }
    }

    protected IEnumerator DelayCall(float delay, Action callback)
    {
        yield return new WaitForSeconds(delay);
        callback();
    }
}
