/*
 * Checks the two level stories, each played from a CSV TextAsset with voice, text, role, animation
 * and interaction columns. Captions are caught on the Messenger event and animations through
 * OnPlayAnimationCallBack, while PlayerLoop time and registered sound lengths move the story from
 * line to line.
 */
using System.Collections.Generic;
using Bone2D;
using Spine.Unity;
using UnityEngine;
using Xunit;

public class StoryTests : GameTest
{
    [Fact]
    public void StoryPlaysItsLinesWithVoicesCaptionsAndAnimationsWaitsAtAnInteractionAndEnds()
    {
        // Each voice is registered as one second long, and that length sets when the next line
        // begins.
        World.Sound("Vo/a", 1);
        World.Sound("Vo/b", 1);
        World.Sound("Vo/c", 1);
        var captions = new List<string>();
        Messenger.AddListener<string, float>("EVENT_SHOW_TIMELINE_TEXT", (text, time) => captions.Add(text));
        var go = new GameObject("StartStory");
        go.SetActive(false);
        var story = go.AddComponent<Level1.LevelStartStory>();
        story.mainSkAnimation = World.Child<SkeletonAnimation>(go.transform, "Hero");
        story.roles = new[] { World.Child(go.transform, "Bird", typeof(Armature)) };
        var tap = World.Child(go.transform, "Tap", typeof(BoxCollider2D)).AddComponent<SpriteTouch>();
        story.interactionTouches = new[] { tap };
        // An empty role plays on mainSkAnimation (Hero) and role 0 on roles[0] (Bird); interaction
        // 1 on "Look up" makes the story wait for a touch on interactionTouches.
        story.storyData = new TextAsset("voice,text,role,animation,interaction\nVo/a,Hello,,1,0\nVo/b,Look up,0,wave,1\nVo/c,Bye,,end,0\n");
        go.SetActive(true);
        var animations = new List<string>();
        bool ended = false;
        story.OnPlayAnimationCallBack += (role, name) => animations.Add(role.name + ":" + name);
        story.OnStoryEnd += () => ended = true;
        PlayerLoop.Step();

        story.StartStory();
        PlayerLoop.Run(0.5f);
        Assert.Equal(new[] { "Hello" }, captions);
        Assert.Equal("1", story.mainSkAnimation.state.GetCurrent(0).Animation);
        Assert.True(World.Playing("Vo/a"));
        PlayerLoop.Run(1.5f);
        Assert.Equal("wave", story.roles[0].GetComponent<Armature>().currentAnimation);
        // Five seconds in, there are still only two captions and no end: the story is holding at
        // the interaction line.
        PlayerLoop.Run(3);
        Assert.Equal(new[] { "Hello", "Look up" }, captions);
        Assert.False(ended);

        // Tapping the collider lets the last line play "end" on Hero, after which the story ends
        // and destroys itself.
        World.MainCamera();
        Input.mousePosition = Camera.main.WorldToScreenPoint(tap.transform.position);
        Input.SetMouseButton(0, true);
        PlayerLoop.Step();
        Input.SetMouseButton(0, false);
        PlayerLoop.Run(2);
        Assert.Equal(new[] { "Hero:1", "Bird:wave", "Hero:end" }, animations);
        Assert.True(ended);
        Assert.True(story == null);
    }

    [Fact]
    public void FinishStoryWaitsFrozenSkipsALineAndSkipAllEndsItWithoutBeingDestroyed()
    {
        World.Sound("Vo/a", 3);
        World.Sound("Vo/b", 3);
        var go = new GameObject("FinishStory");
        go.SetActive(false);
        var story = go.AddComponent<Level1.LevelFinishStory>();
        story.mainSkAnimation = World.Child<SkeletonAnimation>(go.transform, "Hero");
        story.storyData = new TextAsset("voice,text,role,animation,interaction\nVo/a,One,,1,0\nVo/b,Two,,2,1\n");
        go.SetActive(true);
        bool ended = false;
        story.OnStoryEnd += () => ended = true;
        PlayerLoop.Step();
        // Before it starts, the finish story holds Hero on animation "13" with a time scale of 0;
        // StartStory sets the scale back to 1.
        Assert.Equal("13", story.mainSkAnimation.state.GetCurrent(0).Animation);
        Assert.Equal(0, story.mainSkAnimation.timeScale);

        story.StartStory();
        Assert.Equal(1, story.mainSkAnimation.timeScale);
        PlayerLoop.Run(0.5f);
        // Skip stops the current voice and starts the next one within a frame; SkipAll then ends
        // the story but leaves it undestroyed.
        story.Skip();
        PlayerLoop.Step();
        Assert.False(World.Playing("Vo/a"));
        Assert.True(World.Playing("Vo/b"));
        story.SkipAll();
        PlayerLoop.Step();
        Assert.True(ended);
        Assert.False(story == null);

        // A story with no data still ends within 0.3 s of starting.
        var empty = new GameObject("Empty").AddComponent<Level1.LevelStartStory>();
        bool emptyEnded = false;
        empty.OnStoryEnd += () => emptyEnded = true;
        PlayerLoop.Step();
        empty.StartStory();
        PlayerLoop.Run(0.3f);
        Assert.True(emptyEnded);
    }
}
