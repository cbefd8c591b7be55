/*
 * Plays Level 1 from the story to the map, step by step. Prefabs1 registers the container,
 * medicine and water popups that the basket, medicine and water tools open, each built with its
 * items placed on a line opposite their targets. The first test builds the whole level scene and
 * uses each tool in turn. The second checks that a popup closed early leaves its step open, that
 * an unfinished basket step stays unticked, and that the two unlock events reach the locked choice
 * icon and the level tool separately.
 */
using System.Linq;
using Bone2D;
using Spine.Unity;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using L1 = Level1;

public class Level1Tests : GameTest
{
    static void Prefabs1()
    {
        // The hand starts at x 300; the first test expects it between 230 and 299 after the popup
        // opens. Item i starts at (-3, i-2) with its slot at (3, i-2), so items 0 to 4 span y -2
        // to 2.
        var container = PopupKit.Popup<ContainerController>("ContainerPopup");
        container.handUITip = World.Child<RectTransform>(container.container, "Hand");
        container.handUITip.localPosition = new Vector3(300, 0, 0);
        container.handClickTip = World.Child<RectTransform>(container.container, "Click");
        container.doneParticle = World.Child<ParticleSystem>(container.container, "Done");
        for (int i = 0; i < 5; i++)
            PopupKit.Tool(container.container, "Item" + i, new Vector3(-3, i - 2, 0), PopupKit.Target(container.container, "Slot" + i, new Vector3(3, i - 2, 0), typeof(Image)));

        PopupKit.Medicine<MadicineController>("MadicinePopup");

        // Six drops at x -3, y -3 to 2, all aimed at one bowl whose Slot colour starts clear.
        var water = PopupKit.Popup<WaterController>("WaterPopup");
        water.handUITip = World.Child<RectTransform>(water.container, "Hand");
        water.smallParticle = World.Child<ParticleSystem>(water.container, "Splash");
        water.doneParticle = World.Child<ParticleSystem>(water.container, "Done");
        water.pos = World.Child(water.container, "Pos").transform;
        var bowl = PopupKit.Target(water.container, "Bowl", new Vector3(3, 0, 0), typeof(Slot));
        bowl.parent.GetComponent<Slot>().color = Color.clear;
        for (int i = 0; i < 6; i++) PopupKit.Tool(water.container, "Drop" + i, new Vector3(-3, i - 3, 0), bowl);
    }

    [Fact]
    public void Level1PlaysItsStoryThenTheBasketRopesArrowsMedicineAndWaterToLevelComplete()
    {
        // The story voices and the water loop are registered so World.Playing can report on them.
        foreach (var vo in new[] { "Vo/s1", "Vo/s2", "BGM/LV1story1", "water" }) World.Sound(vo, 1);
        World.Sound("Vo/s6", 3);
        Prefabs1();
        var kit = new LevelKit<L1.LevelPageManager, L1.GameViewController, L1.GameUIController>();
        var view = kit.view;
        view.preLoadTextures = new[] { new BasePageManager.Asset { path = "Level1/Sheet", folder = BasePageManager.AssetPath.Resources, type = BasePageManager.AssetType.Sprites } };
        var story = World.Child<L1.LevelStartStory>(kit.gameView.transform, "StartStory");
        // Three story rows; only the Vo/s6 row has interaction 1. The test expects the grass to be
        // touchable while Vo/s6 plays, and the story to end only after all three grass patches are
        // tapped.
        story.storyData = new TextAsset("voice,text,role,animation,interaction\nVo/s1,Long ago,,4-1,0\nVo/s6,Find him,,6_1,1\nVo/s2,The peacock!,,7,0\n");
        view.startStory = story;
        view.finishStory = World.Child<L1.LevelFinishStory>(kit.gameView.transform, "FinishStory");
        view.finishStory.mainSkAnimation = World.Child<SkeletonAnimation>(kit.gameView.transform, "Hero");
        view.findPeacockParticle = World.Child<ParticleSystem>(kit.container, "Peacock");
        view.MadicineSprite = PopupKit.AnySprite;
        view.WaterSprite = PopupKit.AnySprite;
        // Three grass patches at x -2, 0 and 2, y -3. Each starts untouchable with a hidden hand
        // and calls OnGressTouch on press.
        for (int i = 0; i < 3; i++)
        {
            var grass = World.Child<SpriteTouch>(World.Child<Slot>(kit.container, "GrassSlot" + i).transform, "Grass");
            grass.gameObject.AddComponent<BoxCollider2D>();
            grass.transform.position = new Vector3(i * 2 - 2, -3, 0);
            grass.touchEnable = false;
            World.Child(grass.transform, "hand").SetActive(false);
            grass.onDown.AddListener(() => view.OnGressTouch(grass));
            view.GrassTouchs[i] = grass;
        }
        var rope = World.Child(kit.container, "Rope").transform;
        rope.position = new Vector3(3, 2, 0);
        World.Child<SpriteRenderer>(rope, "shadow");
        World.Child<Rigidbody2D>(rope, "1");
        World.Child<Rigidbody2D>(rope, "2");
        // The arrow at (0,1) reports pick and drop to the view through its hover listener.
        var arrow = World.Child(view.mainArmature.transform, "Arrow1", typeof(CapsuleCollider2D), typeof(SpriteDrag), typeof(SpriteDragHoverListener));
        arrow.transform.position = new Vector3(0, 1, 0);
        World.Child(arrow.transform, "Arrow").SetActive(false);
        var listener = arrow.GetComponent<SpriteDragHoverListener>();
        listener.callBack.OnPickEvent.AddListener(view.OnArrowTake);
        listener.callBack.OnDropEvent.AddListener(view.OnArrowDrop);
        var scarSlot = World.Child<Slot>(view.mainArmature.transform, "scar5_2");
        scarSlot.gameObject.AddComponent<SpriteRenderer>().color = Color.clear;
        var scar = kit.Target("Scar", new Vector3(1, 3, 0), scarSlot.transform);
        World.Child<Slot>(World.Child(view.mainArmature.transform, "slots").transform, "scar5_1");
        var mouth = kit.Target("Mouth", new Vector3(0, 3.5f, 0));
        kit.Tool("BasketTool", true);
        var scissors = kit.Tool("ScissorlTool", false, kit.Target("Knot", rope.position, rope));
        World.Child<Armature>(scissors.transform, "Blades");
        kit.Tool("ArrowTool", true);
        var medicineTool = kit.Tool("MedicineTool", true, scar);
        var waterTool = kit.Tool("WaterTool", true, mouth);
        // Spaces the first bar's children 1.5 apart, from y 3 at index 0 down to y -3 at index 4,
        // so each tool starts from its own point.
        foreach (Transform t in kit.firstBar) t.position = new Vector3(-5, 3 - t.GetSiblingIndex() * 1.5f, 0);
        kit.Activate();

        kit.page.SendMessage("OnLoadingRemoved");
        PlayerLoop.Run(2);
        Assert.True(kit.gameView.activeSelf);
        Assert.True(World.Playing("water"));
        Assert.True(view.GrassTouchs.All(g => g.touchEnable));
        Assert.True(World.Playing("Vo/s6"));
        foreach (var grass in view.GrassTouchs) World.Tap(grass);
        Assert.True(PlayerLoop.RunUntil(() => story == null, 5));
        Assert.Equal(Color.clear, view.GrassTouchs[0].GetComponentInParent<Slot>().color);
        Assert.False(World.Playing("water"));
        PlayerLoop.Run(3);
        Assert.Equal(90, kit.ui.firstBar.anchoredPosition.x, 2);

        // The basket opens the container. Each item is dragged onto its slot and given 1.2
        // seconds; after 3.5 more seconds the popup is gone and the basket ticked.
        World.Click(view.allToolsDic["BasketTool"]);
        PlayerLoop.Run(2.5f);
        var container = Object.FindObjectOfType<ContainerController>();
        Assert.InRange(container.handUITip.localPosition.x, 230, 299);
        PopupKit.Wire(container, container.OnVolcanoHover);
        foreach (var item in container.GetComponentsInChildren<CollisionTriggerTool>())
        {
            PopupKit.Drag(item, item.colliders[0].transform.position, release: false);
            PlayerLoop.Run(1.2f);
        }
        PlayerLoop.Run(3.5f);
        Assert.True(container == null);
        Assert.True(kit.ui.ToolBookDic[view.allToolsDic["BasketTool"].gameObject]);

        PopupKit.Drag(scissors, rope.position, release: false);
        scissors.drager.OnEndDrag(new PointerEventData(EventSystem.current));
        PlayerLoop.Run(2);
        Assert.True(kit.ui.ToolBookDic[scissors.gameObject]);

        // A real mouse drag: the button goes down over the arrow, moves to (2,1,0) and is
        // released. The arrow is then destroyed and ArrowTool ticked.
        World.Click(view.allToolsDic["ArrowTool"]);
        Assert.True(arrow.GetComponent<CapsuleCollider2D>().enabled);
        Input.mousePosition = Camera.main.WorldToScreenPoint(arrow.transform.position);
        Input.SetMouseButton(0, true);
        PlayerLoop.Step();
        Input.mousePosition = Camera.main.WorldToScreenPoint(new Vector3(2, 1, 0));
        PlayerLoop.Step();
        Input.SetMouseButton(0, false);
        PlayerLoop.Run(1);
        Assert.True(arrow == null);
        Assert.True(kit.ui.ToolBookDic[view.allToolsDic["ArrowTool"].gameObject]);

        // Grinding closes the medicine popup and turns the medicine tool from a click tool into a
        // drag tool, which is then dragged onto the scar.
        World.Click(medicineTool);
        PlayerLoop.Run(2.5f);
        var medicine = Object.FindObjectOfType<MadicineController>();
        PopupKit.GrindMedicine(medicine, medicine.OnMadicineHover, medicine.OnPestleHover);
        Assert.True(medicine == null);
        Assert.False(medicineTool.GetComponent<UIToolCompleteCheck>().clickTool);
        PlayerLoop.Run(0.5f);
        PopupKit.Drag(medicineTool, scar.position, release: false);
        PlayerLoop.Run(1);
        Assert.Equal(Color.clear, scarSlot.color);
        Assert.True(kit.ui.ToolBookDic[medicineTool.gameObject]);

        // The water popup's drops are dragged into the bowl. Once it closes, the water tool is
        // dragged to the mouth.
        World.Click(waterTool);
        PlayerLoop.Run(2.5f);
        var water = Object.FindObjectOfType<WaterController>();
        PopupKit.Wire(water, water.OnMadicineHover);
        foreach (var drop in water.GetComponentsInChildren<CollisionTriggerTool>())
        {
            PopupKit.Drag(drop, drop.colliders[0].transform.position, release: false);
            PlayerLoop.Run(0.3f);
        }
        PlayerLoop.Run(3);
        Assert.True(water == null);
        PlayerLoop.Run(0.5f);
        PopupKit.Drag(waterTool, mouth.position, release: false);
        PlayerLoop.Run(0.5f);
        // The hero drinks; all tools are then done within 3 seconds, and the map loads with level
        // 2 unlocked.
        Assert.Equal("drink", view.mainArmature.currentAnimation);
        Assert.True(PlayerLoop.RunUntil(() => BaseGameViewController.AllToolDone, 3));
        Assert.True(PlayerLoop.RunUntil(() => SceneManager.GetActiveScene().name == "MapPage", 8));
        Assert.Equal(2, UnlockManager.instance.GetUnlockMapLevel());
    }

    [Fact]
    public void PopupClosedEarlyLetsTheStepBeReopenedAndPurchasesReachTheLevel()
    {
        Prefabs1();
        var kit = new LevelKit<L1.LevelPageManager, L1.GameViewController, L1.GameUIController>();
        kit.view.finishStory = World.Child<L1.LevelFinishStory>(kit.gameView.transform, "FinishStory");
        kit.view.finishStory.mainSkAnimation = World.Child<SkeletonAnimation>(kit.gameView.transform, "Hero");
        kit.view.MadicineSprite = PopupKit.AnySprite;
        kit.Tool("BasketTool", true);
        // The scissors have no target here; the level tool is IAP-locked for the full level and
        // shows its lock icon.
        kit.Tool("ScissorlTool", false);
        kit.Tool("ArrowTool", true);
        var medicine = kit.Tool("MedicineTool", true, kit.Target("Scar", Vector3.zero));
        var level = kit.Tool("LevelTool", false);
        level.iapShopType = IapPopUp.IapShopType.Full_Level;
        level.lockType = BaseTool.LockType.Iap;
        level.lockIcon = World.Child(level.transform, "Lock");
        // Two hat choices; the second is IAP-locked.
        var choices = kit.Choices("HatIcons", 2);
        var hat = choices.transform.GetChild(1).GetComponent<ToolIconButton>();
        hat.lockType = ToolIconButton.LockType.Iap;
        hat.iapUnlockSprite = PopupKit.AnySprite;
        kit.view.startStory = World.Child<L1.LevelStartStory>(kit.gameView.transform, "StartStory");
        kit.Activate();
        kit.page.SendMessage("OnLoadingRemoved");

        World.Click(medicine);
        PlayerLoop.Run(2.5f);
        // Closing the popup early leaves the medicine tool a click tool that can still be touched,
        // and it stays unticked, so the step can be reopened.
        Object.FindObjectOfType<MadicineController>().Close();
        PlayerLoop.Run(2.5f);
        var check = medicine.GetComponent<UIToolCompleteCheck>();
        Assert.True(check.clickTool && check.touchEnable);
        Assert.False(kit.ui.ToolBookDic[medicine.gameObject]);

        // A basket step finished with false does not tick the basket.
        kit.view.ContainerFinish(false);
        PlayerLoop.Run(0.5f);
        Assert.False(kit.ui.ToolBookDic[kit.view.allToolsDic["BasketTool"].gameObject]);

        // The lockImg on the hat appears one frame after the choices are shown.
        // event_unlock_content removes it but leaves the level lock. event_unlock_level hides the
        // level lock icon right away, with no frame between.
        choices.gameObject.SetActive(true);
        PlayerLoop.Step();
        Assert.NotNull(hat.transform.Find("lockImg"));
        Assert.True(level.lockIcon.activeSelf);
        Messenger.DispatchEvent("event_unlock_content");
        PlayerLoop.Step();
        Assert.Null(hat.transform.Find("lockImg"));
        Assert.True(level.lockIcon.activeSelf);
        Messenger.DispatchEvent("event_unlock_level");
        Assert.False(level.lockIcon.activeSelf);
    }
}
