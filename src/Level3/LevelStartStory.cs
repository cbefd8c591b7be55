/*
 * Opening story segment for the level that defers almost entirely to LevelStoryBase. StartStory
 * begins the dialogue after a 0.2 second delay via StartAnimation and ShowArmature. When the story
 * finishes, the object destroys itself so the opening does not stay in the scene.
 */
using System.Collections;
using UnityEngine;

namespace Level3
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
        }

        public override void StartStory()
        {
            base.StartStory();

            // Waits 0.2 seconds after base setup before the dialogue coroutine starts.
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
            // Removed after the base finish handling so that logic still runs on a live object.
            Destroy(gameObject);
        }
    }
}
