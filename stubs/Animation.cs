// Stand-ins for the animation runtimes (not here): Spine's SkeletonAnimation and the Bone2D armature.
// They record the animation set on each track; an armature clip plays for a fixed stand-in length on
// the clock and then calls its callback; a slot shows the display child (a child that draws) at its index.
using System;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

namespace Spine
{
    public class TrackEntry
    {
        public string Animation { get; internal set; }
        public bool Loop { get; internal set; }
    }

    public class AnimationState
    {
        /// <summary>What plays on each track.</summary>
        public readonly Dictionary<int, TrackEntry> tracks = new Dictionary<int, TrackEntry>();
        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop) =>
            tracks[trackIndex] = new TrackEntry { Animation = animationName, Loop = loop };
        public TrackEntry GetCurrent(int trackIndex) => tracks.TryGetValue(trackIndex, out var e) ? e : null;
    }
}

namespace Spine.Unity
{
    public class SkeletonAnimation : MonoBehaviour
    {
        public Spine.AnimationState state { get; } = new Spine.AnimationState();
        public float timeScale = 1;
    }
}

namespace Bone2D
{
    public class Armature : MonoBehaviour
    {
        /// <summary>How long a clip plays here, in seconds, since the clips themselves are art that is not here.</summary>
        public static float clipLength = 1f;
        public string[] animationNames = new string[0];
        public Color color = Color.white;
        public string currentAnimation { get; private set; }
        int m_Play;

        public void PlayAnimation(string name, Action onComplete = null, float crossFade = 0)
        {
            currentAnimation = name;
            int play = ++m_Play;
            if (onComplete != null) DOTween.To(() => 0f, v => { }, 1f, clipLength).SetEase(Ease.Linear)
                .SetTarget(this).OnComplete(() => { if (play == m_Play && this != null) onComplete(); });
        }
        public void PlayAnimationByIndex(int index, Action onComplete = null) =>
            PlayAnimation(index >= 0 && index < animationNames.Length ? animationNames[index] : index.ToString(), onComplete);
    }

    public class Slot : MonoBehaviour
    {
        public Color color = Color.white;
        int m_DisplayIndex;
        public int displayIndex
        {
            get => m_DisplayIndex;
            set
            {
                m_DisplayIndex = value;
                int index = 0;
                foreach (Transform child in transform)
                    if (child.GetComponent<Renderer>() != null || child.GetComponent<UnityEngine.UI.Graphic>() != null)
                        child.gameObject.SetActive(index++ == value);
            }
        }
    }
}
