/*
 * Story segment shown when the level finishes, mostly deferring to LevelStoryBase. Its own
 * behaviour is that StartStory waits 0.2 seconds through DelayCall and then starts the dialogue
 * coroutine via StartAnimation and ShowArmature.
 */
using System.Collections;
using UnityEngine;
namespace Level3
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

            // Base setup runs first, then the dialogue begins after a 0.2 second delay.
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

        private void StartAnimation()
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
        }
    }
}
