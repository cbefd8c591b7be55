/*
 * Plays Level5 from start to finish: placing and dressing the table, catching fireflies, then the
 * food, fruit and guitar popups, until the map scene opens with level 6 unlocked. Popups5 builds
 * the three popups through PopupKit.Popup before the kit exists. Clicking a first-bar tool then
 * shows one of them; the test finds it with FindObjectOfType and wires its hover and touch
 * callbacks by hand. It drives every stage with taps and drags while PlayerLoop advances time,
 * asserting on slot frames, colours and tool-book entries.
 */
using System.Linq;
using Bone2D;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using L5 = Level5;

public class Level5Tests : GameTest
{

    /// <summary>
    /// The touch starts disabled so the level or popup must enable it.
    /// </summary>
    static SpriteTouch Touch(Transform parent, string name, Vector3 at)
    {
        var touch = World.Child(parent, name, typeof(BoxCollider2D)).AddComponent<SpriteTouch>();
        touch.transform.position = at;
        touch.touchEnable = false;
        return touch;
    }

    static void Popups5()
    {
        var food = PopupKit.Popup<FoodPopup>("FoodPopup");
        food.ToolContainer = World.Child(food.container, "Items").transform;
        food.handUITip = World.Child<RectTransform>(food.container, "Hand");
        food.handUITip.localPosition = new Vector3(-300, 0, 0);
        food.doneParticle = World.Child<ParticleSystem>(food.container, "Done");
        food.Fire = World.Child<ParticleSystem>(food.container, "Fire");
        food.holder_front = World.Child<Slot>(food.container, "holder_front");
        food.holder_front.displayIndex = -1;
        // Items 0–3 target Plate0–3, and item 4 targets holder_back; for example, i=4 gives
        // "holder_back" at (2,3). Only item 0 starts touchable.
        for (int i = 0; i < 5; i++)
        {
            var item = PopupKit.Tool(food.ToolContainer, "Item" + i, new Vector3(-4, i - 2, 0),
                PopupKit.Target(food.container, i == 4 ? "holder_back" : "Plate" + i, new Vector3(i - 2, 3, 0), typeof(Slot)));
            item.gameObject.AddComponent<UIToolCompleteCheck>().touchEnable = i == 0;
        }
        // The match is a click tool that starts disabled and targets the Wood.
        var match = PopupKit.Tool(food.container, "Match", new Vector3(4, -3, 0), PopupKit.Target(food.container, "Wood", new Vector3(0, -1, 0)));
        World.Child<ParticleSystem>(match.transform, "Flame");
        World.Child<Armature>(match.transform, "MatchArm");
        food.MatchTool = match.gameObject.AddComponent<UIToolCompleteCheck>();
        food.MatchTool.touchEnable = false;
        food.MatchTool.clickTool = true;

        var fruit = PopupKit.Popup<FruitPopup>("FruitPopup");
        var c = fruit.container;
        fruit.BG = World.Child<DisplaySpriteFrames>(c, "BG");
        fruit.bowl = World.Child(c, "Bowl").transform;
        fruit.bowl.position = new Vector3(0, -3, 0);
        fruit.pos = World.Child(c, "Pos").transform;
        fruit.handUITip = World.Child<RectTransform>(c, "Hand");
        fruit.handClickTip = World.Child<RectTransform>(c, "Click");
        fruit.smallParticle = World.Child<ParticleSystem>(c, "Spark");
        fruit.doneParticle = World.Child<ParticleSystem>(c, "Done");
        fruit.bananaTouch = Touch(c, "Banana", new Vector3(-4, 3, 0));
        fruit.BananaSlot1 = World.Child<Slot>(c, "Peel");
        fruit.BananaSlot2 = World.Child<Slot>(c, "Peeled");
        fruit.bowlSlots = new[] { World.Child<Slot>(c, "Bowl0"), World.Child<Slot>(c, "Bowl1"), World.Child<Slot>(c, "Bowl2") };
        // The three bowl slots and the peeled banana start hidden; the test expects all of them at
        // frame 0 by the end.
        foreach (var slot in fruit.bowlSlots.Concat(new[] { fruit.BananaSlot2 })) slot.displayIndex = -1;
        var cuts = new Transform[3];
        var fruits = new Transform[3];
        for (int i = 0; i < 3; i++)
        {
            var arm = World.Child<Armature>(c, "Fruit" + i);
            fruits[i] = arm.transform;
            // Only the first fruit is active at the start.
            arm.gameObject.SetActive(i == 0);
            var piece = Touch(arm.transform, "Piece", new Vector3(2, 1, 0));
            cuts[i] = PopupKit.Target(arm.transform, "Cut", Vector3.zero, typeof(Slot));
            // The cut target is moved to world (2,0), just under the fruit's Piece touch at (2,1).
            cuts[i].position = new Vector3(2, 0, 0);
        }
        fruit.fruit1 = fruits[0];
        fruit.fruit2 = fruits[1];
        fruit.fruit3 = fruits[2];
        var knife = PopupKit.Tool(c, "Knife", new Vector3(-4, -1, 0), cuts);
        World.Child<ParticleSystem>(knife.transform, "Chips");
        // The knife starts at scale zero, and its targets are the three cut slots.
        knife.transform.localScale = Vector3.zero;
        fruit.KnifeTool = knife.transform;

        var guitar = PopupKit.Popup<GuitarPopup>("GuitarPopup");
        guitar.handClickTip = World.Child<RectTransform>(guitar.container, "Click");
        guitar.doneParticle = World.Child<ParticleSystem>(guitar.container, "Done");
        for (int i = 0; i < 3; i++)
        {
            var part = World.Child<Slot>(guitar.container, "Part" + i);
            part.displayIndex = -1;
            // The guitar parts start hidden, with touches at x = -2, 0 and 2.
            Touch(part.transform, "Touch", new Vector3(i * 2 - 2, 0.5f, 0));
        }
    }

    [Fact]
    public void Level5PlaysTheTableFirefliesFoodFruitAndGuitarToLevelComplete()
    {
        // Unlocks Level5 first; the final assert expects the unlocked map level to reach 6.
        UnlockManager.instance.SaveMapSceneUnlocked("Level5");
        World.Sound("LV5/guitar", 1);
        Popups5();
        var kit = new LevelKit<L5.LevelPageManager, L5.GameViewController, L5.GameUIController>();
        var view = kit.view;
        var c = kit.container;
        var bottles = World.Child(c, "bottleGroup").transform;
        foreach (var name in new[] { "bottle1", "bottle2" })
        {
            var bottle = World.Child(bottles, name).transform;
            World.Child(bottle, "lid");
            World.Child(bottle, "lidPos").transform.position = new Vector3(3, -3, 0);
            // Every glow's DOTweenAnimation is set to None. All glows start clear and must be
            // nearly opaque (alpha > 0.99) after the fireflies are caught.
            for (int i = 0; i < 5; i++) World.Child(bottle, "Glow" + i, typeof(SpriteRenderer)).AddComponent<DOTweenAnimation>().animationType = DOTweenAnimationType.None;
        }
        foreach (var glow in bottles.GetComponentsInChildren<SpriteRenderer>()) glow.color = Color.clear;
        var fireflies = new Transform[10];
        // Ten fireflies, each under its own DOTweenPath, are spread across x = -4.5 … 4.5 at y 2.5
        // with 0.5 colliders; they are the net's targets.
        for (int i = 0; i < 10; i++)
        {
            var path = World.Child(c, "Path" + i).AddComponent<DOTweenPath>();
            fireflies[i] = World.Child(path.transform, "Firefly", typeof(BoxCollider2D)).transform;
            fireflies[i].position = new Vector3(i - 4.5f, 2.5f, 0);
            fireflies[i].GetComponent<BoxCollider2D>().size = new Vector2(0.5f, 0.5f);
        }
        view.NetTool = PopupKit.Tool(kit.canvas.transform, "Net", new Vector3(-600, -2, 0), fireflies);
        view.NetTool.onHoverCollisionsEvt.AddListener(() => view.OnNetToolHover(view.NetTool));
        view.TableArm = World.Child<Armature>(c, "Table");
        view.TableArm.color = Color.clear;
        var cloth = World.Child<Slot>(c, "Cloth");
        for (int i = 0; i < 3; i++) World.Child(cloth.transform, "Cloth" + i, typeof(SpriteRenderer));
        view.tableTouch = Touch(cloth.transform, "ClothTouch", new Vector3(0, -2, 0));
        view.TableStyle = World.Child<Slot>(c, "Style");
        for (int i = 0; i < 3; i++) World.Child(view.TableStyle.transform, "Style" + i, typeof(SpriteRenderer));
        view.bowlSlots = new[] { World.Child<Slot>(c, "Dish0"), World.Child<Slot>(c, "Dish1") };
        foreach (var slot in view.bowlSlots) slot.displayIndex = -1;
        view.musicParticle = World.Child<ParticleSystem>(c, "Notes");
        view.tableParticle = World.Child<ParticleSystem>(c, "TableSparkle");
        view.startStory = World.Child<L5.LevelStartStory>(kit.gameView.transform, "StartStory");
        view.finishStory = World.Child<L5.LevelFinishStory>(kit.gameView.transform, "FinishStory");
        // TableTool is dragged onto TableSpot; the other four are click tools with no targets.
        var table = kit.Tool("TableTool", false, kit.Target("TableSpot", new Vector3(0, -3.5f, 0)));
        kit.Tool("FireTool", true);
        kit.Tool("FoodTool", true);
        kit.Tool("FruitTool", true);
        kit.Tool("GuitarTool", true);
        kit.Choices("TableIcons", 3);
        // Stacks the first-bar tools down the left by sibling index, at y = 3, 1.5, 0, -1.5 and
        // -3.
        foreach (Transform t in kit.firstBar) t.position = new Vector3(-5, 3 - t.GetSiblingIndex() * 1.5f, 0);
        kit.Activate();

        kit.page.SendMessage("OnLoadingRemoved");
        PlayerLoop.Run(4);
        // After 4 s the first bar is expected to have slid to x=90.
        Assert.Equal(90, kit.ui.firstBar.anchoredPosition.x, 2);

        PopupKit.Drag(table, new Vector3(0, -3.5f, 0));
        PlayerLoop.Run(1);
        Assert.Equal(Color.white, view.TableArm.color);
        // Each tap on the cloth steps its frame (1, then 2); the 1.1 s wait lets the first change
        // finish before the second tap.
        World.Tap(view.tableTouch);
        Assert.Equal(1, cloth.displayIndex);
        PlayerLoop.Run(1.1f);
        World.Tap(view.tableTouch);
        Assert.Equal(2, cloth.displayIndex);
        PlayerLoop.Run(2.5f);
        // Clicks the second toggle of the first group under the second bar's content, which is
        // expected to set the table style to frame 1. Closing the bar then records the table tool
        // in the book.
        kit.ui.m_SecondContent.GetChild(0).GetChild(1).GetComponent<Toggle>().OnPointerClick(new PointerEventData(EventSystem.current));
        Assert.Equal(1, view.TableStyle.displayIndex);
        kit.ui.secondBar.Find("CloseBtn").GetComponent<UITouchScale>().OnPointerClick(new PointerEventData(EventSystem.current));
        PlayerLoop.Run(2);
        Assert.True(kit.ui.ToolBookDic[table.gameObject]);

        // Clicking the fire tool hides the first bar. Netting each firefly, 0.1 s apart, is
        // expected to destroy all of them, light every glow and bring the bar back.
        World.Click(view.allToolsDic["FireTool"]);
        PlayerLoop.Run(2);
        Assert.False(kit.ui.firstBar.gameObject.activeSelf);
        foreach (var firefly in fireflies)
        {
            PopupKit.Drag(view.NetTool, firefly.position);
            PlayerLoop.Run(0.1f);
        }
        PlayerLoop.Run(2);
        Assert.True(fireflies.All(f => f == null));
        Assert.True(bottles.GetComponentsInChildren<SpriteRenderer>().All(g => g.color.a > 0.99f));
        Assert.True(kit.ui.firstBar.gameObject.activeSelf);
        Assert.True(kit.ui.ToolBookDic[view.allToolsDic["FireTool"].gameObject]);

        World.Click(view.allToolsDic["FoodTool"]);
        PlayerLoop.Run(2.5f);
        var food = Object.FindObjectOfType<FoodPopup>();
        // The hand hint starts at x=-300 and must have moved right, but not past -150, by 2.5 s.
        Assert.InRange(food.handUITip.localPosition.x, -299, -150);
        PopupKit.Wire(food, food.OnToolHover, "Item");
        PopupKit.Wire(food, food.OnMatchHover, "Match");
        food.MatchTool.OnClickToolClick.AddListener(() => food.OnMatchTake(food.MatchTool.GetComponentInChildren<Armature>()));
        // Each item is dragged onto its first target with 1.5 s between drags, so each can finish
        // before the next one becomes touchable.
        foreach (var item in food.ToolContainer.GetComponentsInChildren<CollisionTriggerTool>())
        {
            PopupKit.Drag(item, item.colliders[0].transform.position);
            PlayerLoop.Run(1.5f);
        }
        Assert.Equal(0, food.holder_front.displayIndex);
        Assert.True(food.MatchTool.touchEnable);
        // The first click on the match turns it from a click tool into a drag tool. Dragging it
        // onto the wood closes the popup and shows the view's second bowl.
        World.Click(food.MatchTool);
        PlayerLoop.Run(1.2f);
        Assert.False(food.MatchTool.clickTool);
        PopupKit.Drag(food.MatchTool, food.MatchTool.GetComponent<CollisionTriggerTool>().colliders[0].transform.position);
        PlayerLoop.Run(4);
        Assert.True(food == null);
        Assert.Equal(0, view.bowlSlots[1].displayIndex);

        World.Click(view.allToolsDic["FruitTool"]);
        PlayerLoop.Run(2.5f);
        var fruit = Object.FindObjectOfType<FruitPopup>();
        PopupKit.Wire(fruit, fruit.OnKnifeHover);
        foreach (var f in new[] { fruit.fruit1, fruit.fruit2, fruit.fruit3 })
        {
            // Inactive objects are included because the second and third fruits start inactive.
            var piece = f.GetComponentInChildren<SpriteTouch>(true);
            piece.onDown.AddListener(() => fruit.OnFruitTouch(piece.transform));
        }
        // Three banana taps, 0.6 s apart, are expected to show the peeled banana.
        for (int i = 0; i < 3; i++)
        {
            World.Tap(fruit.bananaTouch);
            PlayerLoop.Run(0.6f);
        }
        Assert.Equal(0, fruit.BananaSlot2.displayIndex);
        var knife = fruit.KnifeTool.GetComponent<CollisionTriggerTool>();
        // For each fruit in turn, the knife cuts it (cut slot to frame 1), then its piece is
        // tapped. All bowl slots end at frame 0, and the popup closes into the "eat fruit"
        // animation.
        foreach (var f in new[] { fruit.fruit1, fruit.fruit2, fruit.fruit3 })
        {
            PlayerLoop.Run(0.6f);
            PopupKit.Drag(knife, f.Find("Cut/Target").position);
            PlayerLoop.Run(2.2f);
            Assert.Equal(1, f.Find("Cut").GetComponent<Slot>().displayIndex);
            World.Tap(f.GetComponentInChildren<SpriteTouch>());
            PlayerLoop.Run(1.2f);
        }
        Assert.True(fruit.bowlSlots.All(s => s.displayIndex == 0));
        PlayerLoop.Run(3);
        Assert.True(fruit == null);
        Assert.Equal("eat fruit", view.mainArmature.currentAnimation);
        PlayerLoop.Run(1.5f);
        Assert.True(kit.ui.ToolBookDic[view.allToolsDic["FruitTool"].gameObject]);

        World.Click(view.allToolsDic["GuitarTool"]);
        PlayerLoop.Run(2.5f);
        var guitar = Object.FindObjectOfType<GuitarPopup>();
        // Tapping the three parts shows the last one. The popup then closes, "LV5/guitar" plays
        // with the "guitar" animation, and the sound has stopped 5.5 s later.
        foreach (var part in guitar.container.GetComponentsInChildren<SpriteTouch>()) World.Tap(part);
        Assert.Equal(0, guitar.container.Find("Part2").GetComponent<Slot>().displayIndex);
        PlayerLoop.Run(3);
        Assert.True(guitar == null);
        Assert.True(World.Playing("LV5/guitar"));
        Assert.Equal("guitar", view.mainArmature.currentAnimation);
        PlayerLoop.Run(5.5f);
        Assert.False(World.Playing("LV5/guitar"));
        // All tools are done, so the map scene must open within 5 s with level 6 unlocked.
        Assert.True(BaseGameViewController.AllToolDone);
        Assert.True(PlayerLoop.RunUntil(() => SceneManager.GetActiveScene().name == "MapPage", 5));
        Assert.Equal(6, UnlockManager.instance.GetUnlockMapLevel());
    }
}
