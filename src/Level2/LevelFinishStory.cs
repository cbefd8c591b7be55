/*
 * Runs the level's closing story on top of LevelStoryBase, and every override here only delegates
 * to the base. StartStory waits 0.2 s through DelayCall, then StartAnimation and ShowArmature
 * start the base StartDialogue coroutine.
 */
using System.Collections;
using Bone2D;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;

namespace Level2
{
    public class LevelFinishStory : LevelStoryBase
    {
        protected override void Start()
        {
            base.Start();
        }

        public override void StartStory()
        {
            base.StartStory();
            // The 0.2 s delay starts only after base.StartStory has done its own setup.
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


        /// <summary>
        /// Returns the base enumerator unchanged, so the coroutine that ShowArmature starts is
        /// exactly the base dialogue.
        /// </summary>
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
        }
    }
}
