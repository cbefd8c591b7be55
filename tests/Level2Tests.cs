/*
 * Builds a Level2 scene in code: a Feather canvas tree with armatures, slots, tools and their drop
 * targets. Each tool's hover event is wired to the view handler of the same name, and the test
 * then drives the level from the opening story through the scissors, feather, brush, chain, clip,
 * pliers, circle, cross and necklace steps to the gem choice. Tools are kept in `tools` by name so
 * `Drag` can find them. The second "FeatherTool" replaces the first entry, so the feather under
 * the feather armature is reached through `Find` instead of the dictionary.
 */
using System.Collections.Generic;
using Bone2D;
using DG.Tweening;
using Spine.Unity;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using L2 = Level2;

public class Level2Tests : GameTest
{
    /// <summary>
    /// Tools by name; a later tool with the same name replaces the earlier entry.
    /// </summary>
    readonly Dictionary<string, CollisionTriggerTool> tools = new Dictionary<string, CollisionTriggerTool>();

    /// <summary>A craft tool (hidden until the chain enables it) with its target, under the given parent.</summary>
    CollisionTriggerTool Tool(Transform parent, string name, Vector3 at, params Transform[] targets)
    {
        // The image is hidden and touch is off, so each step's tool stays hidden and inert until
        // an earlier step enables it; callers turn these on for tools that must work from the
        // start.
        var tool = PopupKit.Tool(parent, name, at, targets);
        tool.transform.position = at;
        tool.GetComponent<Image>().enabled = false;
        tool.gameObject.AddComponent<UIToolCompleteCheck>().touchEnable = false;
        // The assignment also returns the tool, so callers can chain calls such as `SetActive` on
        // the result.
        return tools[name] = tool;
    }

    /// <summary>
    /// Builds parent/name (carrying the `holder` component types) with a "Target" box collider at
    /// `at` and an "Arrow" child, and returns the Target, not the slot, so it can be handed
    /// straight to `Tool`.
    /// </summary>
    static Transform Target(Transform parent, string name, Vector3 at, params System.Type[] holder)
    {
        var slot = World.Child(parent, name, holder);
        var target = World.Child(slot.transform, "Target", typeof(BoxCollider2D));
        target.transform.position = at;
        World.Child(target.transform, "Arrow");
        return target.transform;
    }

    static Slot SlotWith(Transform parent, string path, int displays)
    {
        // Every segment but the last becomes a plain node. For example "slots/gem" with 3 creates
        // "slots", then Slot "gem" with Display0 to Display2 under it.
        var names = path.Split('/');
        for (int i = 0; i < names.Length - 1; i++) parent = World.Child(parent, names[i]).transform;
        var slot = World.Child<Slot>(parent, names[names.Length - 1]);
        for (int i = 0; i < displays; i++) World.Child(slot.transform, "Display" + i, typeof(SpriteRenderer));
        return slot;
    }

    void Drag(string tool, float wait)
    {
        // Drops on the first target, or on the second when the first compares as null. PliersTool1
        // is dragged twice below, once for each of its two targets.
        PopupKit.Drag(tools[tool], tools[tool].colliders[0] != null ? tools[tool].colliders[0].transform.position : tools[tool].colliders[1].transform.position);
        // Advances the frame loop by `wait` seconds so the step's animations can finish before the
        // next drag or assertion.
        PlayerLoop.Run(wait);
    }

    [Fact]
    public void Level2PlaysItsStoryThenTheFeatherCraftChainToTheNecklaceAndGemAndLevelComplete()
    {
        UnlockManager.instance.SaveMapSceneUnlocked("Level2");
        var kit = new LevelKit<L2.LevelPageManager, L2.GameViewController, L2.GameUIController>();
        var view = kit.view;
        var feather = World.Child(kit.canvas.transform, "Feather").transform;
        var c = World.Child(feather, "Container").transform;
        var toolsRoot = World.Child(feather, "Tools").transform;
        World.Child(c, "particlePos");
        var box = World.Child<Armature>(c, "box");
        World.Child(box.transform, "featherPos").transform.position = new Vector3(2, 0, 0);
        var featherTarget = World.Child(box.transform, "featherTarget", typeof(BoxCollider2D)).transform;
        featherTarget.position = new Vector3(2, 0, 0);
        // The feather slot starts with no display; the feather drop is expected to set it to 0.
        var featherIn = SlotWith(box.transform, "slots/feather2_in", 1);
        featherIn.displayIndex = -1;
        var featherArm = World.Child<Armature>(c, "feather");
        var chainArm = World.Child<Armature>(c, "chain");
        var glue = SlotWith(chainArm.transform, "slots/glue", 0);
        var circleArm = World.Child<Armature>(c, "circle");
        var necklaceArm = World.Child<Armature>(c, "necklace");
        var gem = SlotWith(necklaceArm.transform, "slots/gem", 3);
        var bowl = World.Child(c, "bowl");
        // Starts inactive; nothing below turns it on.
        bowl.SetActive(false);
        var touch = World.Child(c, "spriteTouch", typeof(BoxCollider2D)).AddComponent<SpriteTouch>();
        touch.transform.position = new Vector3(0, -3, 0);
        // Tap target for the circle step; it stays untouchable until the third pliers step enables
        // it.
        touch.touchEnable = false;
        view.Feather = feather;
        view.brushPos = World.Child(c, "brushPos").transform;
        view.btnHome = kit.canvas.transform.Find("HomeBtn") as RectTransform;
        view.btnStore = kit.canvas.transform.Find("StoreBtn") as RectTransform;
        view.btnMoregame = kit.canvas.transform.Find("MoreBtnInGame") as RectTransform;
        view.flour = World.Child<ParticleSystem>(c, "Flour");
        view.flyParticle = World.Child<ParticleSystem>(c, "Fly");
        view.startStory = World.Child<L2.LevelStartStory>(kit.gameView.transform, "StartStory");
        view.startStory.mainSkAnimation = World.Child<SkeletonAnimation>(kit.gameView.transform, "Hero");
        // Two story rows with no voice or text, each giving only an animation value and
        // interaction 0.
        view.startStory.storyData = new TextAsset("voice,text,role,animation,interaction\n,,,28,0\n,,,29,0\n");
        view.finishStory = World.Child<L2.LevelFinishStory>(kit.gameView.transform, "FinishStory");
        // Disabled so the finish story plays no part in reaching the map scene.
        view.finishStory.enabled = false;

        var scissorTarget = Target(c, "Ribbon", new Vector3(3, 3, 0), typeof(Image), typeof(DOTweenAnimation));
        var scissors = Tool(toolsRoot, "ScissorTool", new Vector3(-5, 3, 0), scissorTarget);
        // Scissors are the only tool visible and touchable at the start, since the chain begins
        // with them.
        scissors.GetComponent<Image>().enabled = true;
        scissors.GetComponent<UIToolCompleteCheck>().touchEnable = true;
        Tool(featherArm.transform, "FeatherTool", new Vector3(-5, 2, 0), featherTarget);
        Tool(toolsRoot, "BrushTool", new Vector3(-5, 1, 0), Target(c, "Glue", new Vector3(3, 1, 0)));
        // The chain tools are also deactivated; the test checks ChainTool1 is active again after
        // the brush step.
        Tool(toolsRoot, "ChainTool1", new Vector3(-5, 0, 0), Target(c, "Chain1", new Vector3(3, 0, 0), typeof(Slot))).gameObject.SetActive(false);
        Tool(toolsRoot, "ChainTool2", new Vector3(-5, -1, 0), Target(c, "Chain2", new Vector3(3, -1, 0), typeof(Slot))).gameObject.SetActive(false);
        Tool(toolsRoot, "ClipTool", new Vector3(-5, -2, 0), Target(c, "Clip", new Vector3(3, -2, 0)));
        Tool(toolsRoot, "PliersTool1", new Vector3(-6, 3, 0), Target(c, "Ring1", new Vector3(1, 2, 0)), Target(c, "Ring2", new Vector3(1, 1, 0)));
        Tool(toolsRoot, "CircleTool", new Vector3(-6, 2, 0), Target(c, "Circle", new Vector3(1, 0, 0)));
        Tool(toolsRoot, "PliersTool2", new Vector3(-6, 1, 0), Target(c, "Clamp1", new Vector3(1, -1, 0)));
        Tool(toolsRoot, "PliersTool3", new Vector3(-6, 0, 0), Target(c, "Clamp2", new Vector3(1, -2, 0)));
        // Same name as the feather tool above, so this one takes over `tools["FeatherTool"]`; it
        // is kept in `crossTool` and dragged directly.
        var crossTool = Tool(c, "FeatherTool", new Vector3(-6, -1, 0), Target(c, "Cross", new Vector3(0, 2, 0)));
        // The clip child starts inactive; the ClipTool step must turn it on.
        World.Child<Armature>(crossTool.transform, "clip").gameObject.SetActive(false);
        Tool(toolsRoot, "PliersTool4", new Vector3(-6, -2, 0), Target(c, "Clamp3", new Vector3(0, 1, 0)));
        var necklaceSlot = World.Child<Slot>(c, "NecklaceSlot");
        // Necklace0 to Necklace2 are the three displays the necklace choice selects between.
        for (int i = 0; i < 3; i++) World.Child(necklaceSlot.transform, "Necklace" + i, typeof(SpriteRenderer));
        var necklaceTarget = World.Child(necklaceSlot.transform, "Target", typeof(BoxCollider2D)).transform;
        necklaceTarget.position = new Vector3(0, -1, 0);
        var necklaceTool = Tool(toolsRoot, "NecklaceTool", new Vector3(-6, -3, 0), necklaceTarget);
        World.Image(necklaceTool.transform, "Tool");
        var check = necklaceTool.GetComponent<UIToolCompleteCheck>();
        // In click mode, tapping the tool opens the choice bar through `OnNecklaceToolClick`
        // instead of starting a drag.
        check.clickTool = true;
        check.OnClickToolClick.AddListener(() => view.OnNecklaceToolClick(check));
        // Two choice groups of three icons each, every icon given a Frame and a Picture image.
        foreach (var group in new[] { kit.Choices("NecklaceIcons", 3), kit.Choices("GemIcons", 3) })
            foreach (Transform icon in group.transform) { World.Image(icon, "Frame"); World.Image(icon, "Picture").sprite = PopupKit.AnySprite; }
        var handlers = new Dictionary<string, System.Action<CollisionTriggerTool>>
        {
            { "ScissorTool", view.OnScissorToolHover }, { "BrushTool", view.OnBrushToolHover }, { "ChainTool1", view.OnChain1Hover },
            { "ChainTool2", view.OnChain2Hover }, { "ClipTool", view.OnClipToolHover }, { "PliersTool1", view.OnLippersTool1Hover },
            { "CircleTool", view.OnCircleToolHover }, { "PliersTool2", view.OnLipsersTool2Hover }, { "PliersTool3", view.OnLipsersTool3Hover },
            { "PliersTool4", view.OnLipsersTool4Hover }, { "NecklaceTool", view.OnNecklaceToolHover },
        };
        // The four pliers tools are made touchable from the start; only their hidden image keeps
        // them out of view.
        foreach (var pliers in new[] { "PliersTool1", "PliersTool2", "PliersTool3", "PliersTool4" }) tools[pliers].GetComponent<UIToolCompleteCheck>().touchEnable = true;
        // `t` is declared inside the loop, so each listener keeps its own tool.
        foreach (var pair in handlers) { var t = tools[pair.Key]; t.onHoverCollisionsEvt.AddListener(() => pair.Value(t)); }
        // Looked up by path because the dictionary entry now holds the cross tool.
        var feather1 = featherArm.transform.Find("FeatherTool").GetComponent<CollisionTriggerTool>();
        feather1.onHoverCollisionsEvt.AddListener(() => view.OnFeather1ToolHover(feather1));
        crossTool.onHoverCollisionsEvt.AddListener(() => view.OnFeatherHover(crossTool));
        kit.Activate();

        // Starts the level as the loading screen would. Half a second later the fly particles
        // play, and by 1.5 seconds the flour is gone, the store button is at y = -60 and the
        // feather is scaled to 0.9.
        kit.page.SendMessage("OnLoadingRemoved");
        PlayerLoop.Run(0.5f);
        Assert.True(view.flyParticle.isPlaying);
        PlayerLoop.Run(1);
        Assert.True(view.flour == null);
        Assert.Equal(-60, view.btnStore.anchoredPosition.y, 2);
        Assert.Equal(0.9f, feather.localScale.x, 3);

        // Cutting the ribbon plays the box's open animation and unlocks the feather tool.
        Drag("ScissorTool", 2);
        Assert.Equal("2_open", box.currentAnimation);
        Assert.True(feather1.GetComponent<UIToolCompleteCheck>().touchEnable);
        PopupKit.Drag(feather1, featherTarget.position);
        PlayerLoop.Run(5);
        // After the feather drop the slot shows display 0, the box is destroyed and the chain
        // armature is tinted white.
        Assert.Equal(0, featherIn.displayIndex);
        Assert.True(box == null);
        Assert.Equal(Color.white, chainArm.color);
        Drag("BrushTool", 5);
        Assert.Equal(Color.white, glue.color);
        Assert.True(tools["ChainTool1"].gameObject.activeSelf);
        Drag("ChainTool1", 1.5f);
        Drag("ChainTool2", 0.5f);
        Drag("ClipTool", 1);
        Assert.True(crossTool.transform.Find("clip").gameObject.activeSelf);
        Assert.False(chainArm.gameObject.activeSelf);
        // Two drags, one per ring target; afterwards the tool reports no targets left.
        Drag("PliersTool1", 1.6f);
        Drag("PliersTool1", 2.5f);
        Assert.Equal(0, tools["PliersTool1"].targetColliderCount);
        Drag("CircleTool", 1);
        Drag("PliersTool2", 2);
        Drag("PliersTool3", 1.5f);
        Assert.Equal("2_clamp2", circleArm.currentAnimation);
        Assert.True(touch.touchEnable);
        // A tap on the sprite: the button is held for one frame, then released.
        Input.mousePosition = Camera.main.WorldToScreenPoint(touch.transform.position);
        Input.SetMouseButton(0, true);
        PlayerLoop.Step();
        Input.SetMouseButton(0, false);
        PlayerLoop.Run(2.5f);
        Assert.True(crossTool.GetComponent<UIToolCompleteCheck>().touchEnable);
        // The cross tool is dragged onto its only target by hand because `Drag("FeatherTool")`
        // would resolve to this same tool only through the overwritten key.
        PopupKit.Drag(crossTool, crossTool.colliders[0].transform.position);
        PlayerLoop.Run(1);
        Drag("PliersTool4", 2);
        Assert.Equal(Color.white, necklaceArm.color);

        // A click, not a drag, because `clickTool` is still true; this opens the necklace choices
        // in the second bar.
        World.Click(necklaceTool);
        PlayerLoop.Run(2.5f);
        var close = kit.ui.secondBar.Find("CloseBtn").GetComponent<UITouchScale>();
        // Picks the toggle at index 1 of the first group in the second bar; closing the bar should
        // clear click mode.
        kit.ui.m_SecondContent.GetChild(0).GetChild(1).GetComponent<Toggle>().OnPointerClick(new PointerEventData(EventSystem.current));
        close.OnPointerClick(new PointerEventData(EventSystem.current));
        PlayerLoop.Run(2);
        Assert.False(check.clickTool);
        Drag("NecklaceTool", 3);
        // Matches the toggle picked above: index 1 gives display 1.
        Assert.Equal(1, necklaceSlot.displayIndex);
        Assert.Equal("GemIcons", kit.ui.m_SecondContent.GetChild(0).name);
        // After the necklace drop the second bar holds the gem icons; picking index 2 sets the gem
        // slot to display 2.
        kit.ui.m_SecondContent.GetChild(0).GetChild(2).GetComponent<Toggle>().OnPointerClick(new PointerEventData(EventSystem.current));
        Assert.Equal(2, gem.displayIndex);
        close.OnPointerClick(new PointerEventData(EventSystem.current));
        // Waits up to 8 seconds for the map scene; finishing Level2 should unlock map level 3.
        Assert.True(PlayerLoop.RunUntil(() => SceneManager.GetActiveScene().name == "MapPage", 8));
        Assert.Equal(3, UnlockManager.instance.GetUnlockMapLevel());
    }
}
