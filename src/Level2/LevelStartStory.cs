/*
 * Runs the level's opening story on top of LevelStoryBase; apart from Start and OnStoryFinish, the
 * overrides only delegate. Start freezes the skeleton on one pose, StartStory begins the dialogue
 * after 0.2 s, and the object destroys itself once the story ends.
 */
using System.Collections;
using Bone2D;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;

namespace Level2
{
    public class LevelStartStory : LevelStoryBase
    {
        protected override void Awake()
        {
            base.Awake();
        }

        protected override void Start()
        {
            base.Start();

            // Without a skeleton animation the posing is skipped.
            if (mainSkAnimation == null)
            {
                return;
            }

            mainSkAnimation.state.SetAnimation(0, "19", false);
            // A time scale of zero holds animation "19" still until something changes the time
            // scale.
            mainSkAnimation.timeScale = 0;
        }

        public override void StartStory()
        {
            base.StartStory();
            StartCoroutine(DelayCall(0.2f, StartAnimation));
        }

        protected override void ReadData()
        {
            base.ReadData();
        }

        protected override void OnInteraction(SpriteTouch touch)
        {
            base.OnInteraction(touch);
        }

        void StartAnimation()
        {
            ShowArmature();
        }

        private void ShowArmature()
        {
            StartCoroutine(StartDialogue());
        }


        protected override IEnumerator StartDialogue()
        {
            return base.StartDialogue();
        }

        protected override void CheckRoleAnimation(SoundTimeLinePlayer.TimeLineData data)
        {
            base.CheckRoleAnimation(data);
        }

        public override void Skip()
        {
            base.Skip();
        }

        public override void SkipAll()
        {
            base.SkipAll();
        }

        protected override void OnStoryFinish()
        {
            base.OnStoryFinish();
            // Destroyed only after base.OnStoryFinish, so the base end handling runs first.
            Destroy(gameObject);
        }
    }
}
