/*
 * Plays the level's closing story on top of LevelStoryBase. Start poses the main skeleton on
 * animation "13" with time scale 0, so it holds still. StartStory waits 0.2 s, then StartAnimation
 * and ShowArmature start the base StartDialogue coroutine. The other overrides only call the base.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using SoundTimeLinePlayer;

namespace Level1
{
    public class LevelFinishStory : LevelStoryBase
    {
        protected override void Start()
        {
            base.Start();
            mainSkAnimation.state.SetAnimation(0, "13", false);
            // A time scale of 0 freezes the Spine track on animation "13" without playing it.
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
        /// <summary>
        /// 开始Armature动作
        /// </summary>
        void StartAnimation()
        {
            ShowArmature();
        }

        /// <summary>
        /// 展示骨骼
        /// </summary>
        void ShowArmature()
        {
            StartCoroutine(StartDialogue());
        }

        protected override IEnumerator StartDialogue()
        {
            return base.StartDialogue();
        }

        protected override void CheckRoleAnimation(TimeLineData data)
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
