/*
 * Plays the level's opening story on top of LevelStoryBase. StartStory waits 0.2 s, then
 * StartAnimation and ShowArmature start the base StartDialogue coroutine; GameViewController
 * listens to its end and animation events. After the base finish handling, OnStoryFinish destroys
 * the story's GameObject, and the other overrides only call the base.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using SoundTimeLinePlayer;

namespace Level1
{
    public class LevelStartStory : LevelStoryBase
    {
        protected override void Start()
        {
            base.Start();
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
            // Destroyed only after base.OnStoryFinish, so the base finish work runs first.
            Destroy(gameObject);

        }
    }
}
