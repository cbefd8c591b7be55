/*
 * Level5 closing story, started from GameViewController after all tools are done. StartStory calls
 * the base and then, 0.2 s later, goes through StartAnimation and ShowArmature to run the base
 * dialogue as a coroutine. Every other override forwards to LevelStoryBase. Unlike the start
 * stories, it keeps its GameObject when it finishes.
 */
using UnityEngine;
using System.Collections;

namespace Level5
{
    public class LevelFinishStory : LevelStoryBase
    {

        protected override void Start()
        {
            base.Start();
            if (mainSkAnimation == null)
                return;

        }

        public override void StartStory()
        {
            base.StartStory();
            // The 0.2 s delay follows base.StartStory, so the base setup has run before the
            // dialogue coroutine begins.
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

        void ShowArmature()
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
