/*
 * Level6 story used by FinishGameViewController for the closing scene. StartStory runs the base
 * setup, then 0.2 s later chains StartAnimation and ShowArmature into the base dialogue coroutine.
 * The other overrides, Awake included, forward to LevelStoryBase.
 */
using UnityEngine;
using System.Collections;

namespace Level6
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
            // After the base finish step the story object removes itself, so it cannot be started
            // again in this scene.
            Destroy(gameObject);
        }
    }
}
