/*
 * Builds the Level3 popups (sickle, medicine, cup and horse) as stored prefabs, puts the level
 * behind a scene lock, and lays out the view's tip tools, targets and toolbar. The test buys all
 * levels to clear the lock, then plays the sickle, medicine, tip, water and house tools in order.
 * After each one it checks that `ToolBookDic` marks the tool done, and at the end that the map
 * scene loads with level 4 current.
 */
using System.Linq;
using Bone2D;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using L3 = Level3;

public class Level3Tests : GameTest
{
    /// <summary>
    /// Prefabs for the four popups the level opens, each filled with the children, targets and
    /// tools its controller reads.
    /// </summary>
    static void Popups3()
    {
        var sickle = PopupKit.Popup<SicklePopup>("SicklePopup");
        var c = sickle.container;
        sickle.MadicineGroup = World.Child(c, "Herbs").transform;
        sickle.BottomUI = World.Child(c, "Bottom").transform;
        sickle.ToolContainer = World.Child(c, "Tools").transform;
        sickle.handUITip = World.Child<RectTransform>(c, "Hand");
        // The hand tip starts at x = 300; the test later expects it to have moved into the range
        // 100 to 299.
        sickle.handUITip.localPosition = new Vector3(300, 0, 0);
        sickle.doneParticle = World.Child<ParticleSystem>(c, "Done");
        // Nine herbs in a row at y = 2, spaced 1.2 apart: i = 0 sits at x = -4.8 and i = 8 at x =
        // 4.8.
        for (int i = 0; i < 9; i++)
        {
            var herbTarget = PopupKit.Target(sickle.MadicineGroup, "Herb" + i, new Vector3(i * 1.2f - 4.8f, 2, 0), typeof(Image));
            // A 0.6 by 0.6 collider keeps neighbouring herbs, 1.2 apart, from overlapping.
            herbTarget.GetComponent<BoxCollider2D>().size = new Vector2(0.6f, 0.6f);
            // `PopupKit.Target` returns the Target node, so its parent is the herb itself.
            var herb = herbTarget.parent;
            herb.GetComponent<Image>().sprite = PopupKit.AnySprite;
            World.Child<ParticleSystem>(herb, "Glow");
        }
        // Five pick images along the bottom at x = -2 to 2; the test iterates over them by name.
        for (int i = 0; i < 5; i++) World.Image(sickle.BottomUI, "Pick" + i).transform.localPosition = new Vector3(i - 2, -3, 0);
        sickle.ScikleTool = PopupKit.Tool(c, "Sickle", new Vector3(0, -1, 0));
        World.Child<Armature>(sickle.ScikleTool.transform, "Blade");

        PopupKit.Medicine<MadicineController2>("MadicinePopup2");

        var cup = PopupKit.Popup<CupPopup>("CupPopup");
        cup.handUITip = World.Child<RectTransform>(cup.container, "Hand");
        cup.handClickTip = World.Child<RectTransform>(cup.container, "Click");
        cup.doneParticle = World.Child<ParticleSystem>(cup.container, "Done");
        cup.pop = World.Child<ParticleSystem>(cup.container, "Pop");
        cup.Cup = World.Image(cup.container, "Cup");
        cup.CupTouch = World.Child(cup.container, "CupTouch", typeof(BoxCollider2D)).AddComponent<SpriteTouch>();
        cup.CupTouch.transform.localPosition = new Vector3(0, -3, 0);
        // The cup tap stays off until the pouring step enables it.
        cup.CupTouch.touchEnable = false;
        cup.ScikleTool = PopupKit.Tool(cup.container, "Jug", new Vector3(-3, 0, 0), PopupKit.Target(cup.container, "Basin", new Vector3(3, 0, 0), typeof(Image)));
        World.Image(cup.ScikleTool.transform, "Tool");

        var house = PopupKit.Popup<HorsePopup>("HorsePopup");
        var h = house.container;
        house.mainArm = World.Child<Armature>(h, "House");
        house.pos = World.Child(h, "Pos").transform;
        house.handUITip = World.Child<RectTransform>(h, "Hand");
        house.smallParticle = World.Child<ParticleSystem>(h, "Spark");
        house.doneParticle = World.Child<ParticleSystem>(h, "Done");
        house.shakeTool = World.Child<ShakeEvent>(h, "Shake");
        house.tool1 = PopupKit.Tool(h, "Plank", new Vector3(-3, 2, 0), PopupKit.Target(h, "Wall", new Vector3(3, 2, 0)));
        house.tool2 = PopupKit.Tool(h, "Pliers", new Vector3(-3, 0, 0), PopupKit.Target(h, "OldNail", new Vector3(3, 0, 0), typeof(Slot)));
        house.tool3 = PopupKit.Tool(h, "Hammer", new Vector3(-3, -2, 0), PopupKit.Target(h, "Nail", new Vector3(3, -2, 0), typeof(Slot)));
        World.Child<ParticleSystem>(house.tool3.transform, "Hit");
        // The pliers and hammer start locked; the plank step is expected to unlock the pliers.
        foreach (var tool in new[] { house.tool2, house.tool3 }) tool.gameObject.AddComponent<UIToolCompleteCheck>().touchEnable = false;
    }

    static SpriteDrag TipDrag(Transform parent, string name, Vector3 at, Transform target)
    {
        // The object is built inactive, so the added components only wake once `SetActive(true)`
        // runs, by which time the hover target list is filled in.
        var go = World.Child(parent, name, typeof(SpriteRenderer));
        go.SetActive(false);
        go.transform.position = at;
        // The collider starts disabled, so the tip can't be dragged until the TipTool button
        // enables it.
        go.AddComponent<PolygonCollider2D>().enabled = false;
        World.Child(go.transform, "Arrow").SetActive(false);
        var drag = go.AddComponent<SpriteDrag>();
        go.AddComponent<SpriteDragHoverListener>().specifiedTargets.Add(target.GetComponent<Collider2D>());
        go.SetActive(true);
        return drag;
    }

    [Fact]
    public void Level3UnlocksThenPlaysSickleMedicineTipWaterAndHouseToLevelComplete()
    {
        // Seeds Unity's random generator so any random choices in the level repeat across runs.
        Random.InitState(3);
        Popups3();
        Prefabs.Store("MiniIapPopup", IapPopUp.IapShopType.Full_Level);
        // Puts the level behind the scene lock, which the test clears by buying all levels.
        Prefabs.SceneLock();
        var kit = new LevelKit<L3.LevelPageManager, L3.GameViewController, L3.GameUIController>();
        var view = kit.view;
        view.startStory = World.Child<L3.LevelStartStory>(kit.gameView.transform, "StartStory");
        view.finishStory = World.Child<L3.LevelFinishStory>(kit.gameView.transform, "FinishStory");
        view.finishStory.storyData = new TextAsset("voice,text,role,animation,interaction\n,,,47,0\n");
        view.heart = World.Child<ParticleSystem>(kit.container, "Heart");
        view.MadicineSprite = PopupKit.AnySprite;
        var sore = World.Child<Slot>(kit.container, "Sore");
        // A transparent sprite on the sore; the medicine step is checked against the slot's
        // colour.
        sore.gameObject.AddComponent<SpriteRenderer>().color = Color.clear;
        var soreTarget = kit.Target("SoreTarget", new Vector3(1, 3, 0), sore.transform);
        var tipSlot = World.Child<Slot>(kit.container, "TipSlot");
        World.Child(tipSlot.transform, "Torn", typeof(SpriteRenderer));
        // The torn tip starts hidden; placing the first tip should show display 0.
        tipSlot.displayIndex = -1;
        var tipTarget1 = kit.Target("TipTarget1", new Vector3(3, -3, 0), tipSlot.transform);
        var bandage = World.Child(kit.container, "Bandage").transform;
        // The bandage starts fully transparent; the second tip should bring its alpha to 1.
        World.Image(bandage, "Tool").color = Color.clear;
        var tipTarget2 = kit.Target("TipTarget2", new Vector3(3, -1, 0), bandage);
        view.TipTool1 = TipDrag(kit.container, "TipTool1", new Vector3(-2, -3, 0), tipTarget1);
        view.TipTool2 = TipDrag(kit.container, "TipTool2", new Vector3(-2, -1, 0), tipTarget2);
        foreach (var tip in new[] { view.TipTool1, view.TipTool2 })
        {
            var listener = tip.GetComponent<SpriteDragHoverListener>();
            listener.callBack.OnPickEvent.AddListener(go => view.OnTipPick());
            // The cast gives the ternary one delegate type; two method groups alone have no common
            // type.
            listener.callBack.OnHoverEnterEvent.AddListener(tip == view.TipTool1 ? (UnityEngine.Events.UnityAction<GameObject, GameObject>)view.OnTipToolHover1 : view.OnTipToolHover2);
        }
        var mouth = kit.Target("waterTarget2", new Vector3(0, 3.5f, 0));
        var pot = kit.Target("Pot", new Vector3(4, 3.5f, 0), World.Child(kit.container, "PotImage", typeof(Image)).transform);
        var scab = World.Child<Slot>(kit.container, "Scab");
        var scabTarget = kit.Target("ScabTarget", new Vector3(4, 0, 0), scab.transform);
        view.TipTool3 = PopupKit.Tool(kit.canvas.transform, "TipTool3", new Vector3(-5, -3.5f, 0), scabTarget);
        // Locked until the water step finishes; the test checks it is touchable before dragging
        // it.
        view.TipTool3.gameObject.AddComponent<UIToolCompleteCheck>().touchEnable = false;
        view.TipTool3.onHoverCollisionsEvt.AddListener(() => view.OnTipToolHover3(view.TipTool3));
        kit.Tool("SickleTool", true);
        var medicineTool = kit.Tool("MadicineTool", true, soreTarget);
        kit.Tool("TipTool", true);
        var waterTool = kit.Tool("WaterTool", true, mouth, pot);
        // The water tool's own image starts inactive and should turn on once the cup popup closes.
        World.Child(waterTool.transform, "Tool").SetActive(false);
        World.Child<ParticleSystem>(waterTool.transform, "Pour");
        kit.Tool("HouseTool", true);
        // Stacks the toolbar buttons down the left edge by sibling index: index 0 at y = 3, index
        // 1 at 1.5, index 2 at 0.
        foreach (Transform t in kit.firstBar) t.position = new Vector3(-5, 3 - t.GetSiblingIndex() * 1.5f, 0);
        kit.Activate();

        kit.page.SendMessage("OnLoadingRemoved");
        PlayerLoop.Run(2);
        Assert.NotNull(ScenLockedController.Instance);
        // Approves the all-levels purchase before the button is pressed, so the buy succeeds and
        // the lock goes away.
        PluginManager.Instance.iapPlugin.ApprovePurchase(UnlockManager.all_level);
        IapPopUp.Instance.OnClickGetAllLevel();
        PlayerLoop.Run(3);
        Assert.True(ScenLockedController.Instance == null);
        Assert.True(kit.gameView.activeSelf);
        PlayerLoop.Run(3);
        // After the unlock and a further 3 seconds, the first bar has slid to x = 90.
        Assert.Equal(90, kit.ui.firstBar.anchoredPosition.x, 2);

        World.Click(view.allToolsDic["SickleTool"]);
        PlayerLoop.Run(2.5f);
        var sickle = Object.FindObjectOfType<SicklePopup>();
        Assert.InRange(sickle.handUITip.localPosition.x, 100, 299);
        PopupKit.Wire(sickle, sickle.OnScikleHover);
        // `ToList` takes a snapshot of the names before any picking starts. Each name is used to
        // find the matching child under the herb group, and the sickle is held over its Target for
        // 2.5 seconds without being released.
        foreach (var pick in sickle.BottomUI.GetComponentsInChildren<Image>().Select(i => i.name).ToList())
        {
            PopupKit.Drag(sickle.ScikleTool, sickle.MadicineGroup.Find(pick + "/Target").position, release: false);
            PlayerLoop.Run(2.5f);
        }
        PlayerLoop.Run(4);
        Assert.True(sickle == null);
        Assert.True(kit.ui.ToolBookDic[view.allToolsDic["SickleTool"].gameObject]);

        World.Click(medicineTool);
        PlayerLoop.Run(2.5f);
        var medicine = Object.FindObjectOfType<MadicineController2>();
        // Runs the grinding popup's steps through its two hover handlers; the popup is gone when
        // this returns.
        PopupKit.GrindMedicine(medicine, medicine.OnMadicineHover, medicine.OnPestleHover);
        Assert.True(medicine == null);
        PlayerLoop.Run(0.5f);
        // Drags the ground medicine onto the sore, then expects the tool to be marked done in the
        // book.
        PopupKit.Drag(medicineTool, soreTarget.position, release: false);
        PlayerLoop.Run(1);
        Assert.Equal(Color.clear, sore.color);
        Assert.True(kit.ui.ToolBookDic[medicineTool.gameObject]);

        // Clicking TipTool enables the first tip's collider, so it can be dragged.
        World.Click(view.allToolsDic["TipTool"]);
        Assert.True(view.TipTool1.GetComponent<PolygonCollider2D>().enabled);
        foreach (var (tip, target) in new[] { (view.TipTool1, tipTarget1), (view.TipTool2, tipTarget2) })
        {
            // Press on the tip, move to its target, then release, with half a second between tips.
            World.Mouse(tip.transform.position, true);
            World.Mouse(target.position);
            World.Mouse(target.position, false);
            PlayerLoop.Run(0.5f);
        }
        Assert.Equal(0, tipSlot.displayIndex);
        Assert.Equal(1, bandage.Find("Tool").GetComponent<Image>().color.a, 3);
        Assert.True(kit.ui.ToolBookDic[view.allToolsDic["TipTool"].gameObject]);

        World.Click(waterTool);
        PlayerLoop.Run(2.5f);
        var cup = Object.FindObjectOfType<CupPopup>();
        PopupKit.Wire(cup, cup.OnScikleHover);
        // Pours the jug on the basin. After 5.5 seconds the cup tap should be enabled, and a tap
        // closes the popup.
        PopupKit.Drag(cup.ScikleTool, cup.ScikleTool.colliders[0].transform.position, release: false);
        PlayerLoop.Run(5.5f);
        Assert.True(cup.CupTouch.touchEnable);
        World.Mouse(cup.CupTouch.transform.position, true);
        World.Mouse(cup.CupTouch.transform.position, false);
        PlayerLoop.Run(4);
        Assert.True(cup == null);
        Assert.True(waterTool.transform.Find("Tool").gameObject.activeSelf);
        PlayerLoop.Run(0.5f);
        // Water goes first to the mouth target and then to the pot, which should unlock the third
        // tip tool.
        PopupKit.Drag(waterTool, mouth.position, release: false);
        PlayerLoop.Run(2);
        PopupKit.Drag(waterTool, pot.position, release: false);
        PlayerLoop.Run(3.5f);
        Assert.True(view.TipTool3.GetComponent<UIToolCompleteCheck>().touchEnable);
        // A long hold over the scab; afterwards the tip tool is destroyed.
        PopupKit.Drag(view.TipTool3, scabTarget.position, hold: 150, release: false);
        PlayerLoop.Run(1);
        Assert.True(view.TipTool3 == null);
        Assert.True(kit.ui.ToolBookDic[waterTool.gameObject]);

        World.Click(view.allToolsDic["HouseTool"]);
        PlayerLoop.Run(2.5f);
        var house = Object.FindObjectOfType<HorsePopup>();
        // Wires each house tool's hover to its handler by the tool's name.
        PopupKit.Wire(house, house.OnTool1Hover, "Plank");
        PopupKit.Wire(house, house.OnTool2Hover, "Pliers");
        PopupKit.Wire(house, house.OnTool3Hover, "Hammer");
        // Placing the plank plays "puton" and unlocks the pliers.
        PopupKit.Drag(house.tool1, house.tool1.colliders[0].transform.position, release: false);
        PlayerLoop.Run(0.5f);
        Assert.Equal("puton", house.mainArm.currentAnimation);
        Assert.True(house.tool2.GetComponent<UIToolCompleteCheck>().touchEnable);
        PopupKit.Drag(house.tool2, house.tool2.colliders[0].transform.position, release: false);
        PlayerLoop.Run(1);
        // The hammer's target is the Nail node, whose parent carries the slot the nail display is
        // read from.
        var nail = house.tool3.colliders[0].transform.parent.GetComponent<Slot>();
        PopupKit.Drag(house.tool3, nail.transform.position, release: false);
        PlayerLoop.Run(3);
        // Display 3 once the hammering finishes. Three seconds later the popup closes and every
        // tool is done.
        Assert.Equal(3, nail.displayIndex);
        PlayerLoop.Run(3);
        Assert.True(house == null);
        Assert.True(BaseGameViewController.AllToolDone);
        // The heart effect plays within 3 seconds, and the map scene loads within 5 more with
        // level 4 current.
        Assert.True(PlayerLoop.RunUntil(() => view.heart.isPlaying, 3));
        Assert.True(PlayerLoop.RunUntil(() => SceneManager.GetActiveScene().name == "MapPage", 5));
        Assert.Equal(4, UnlockManager.currentLv);
    }
}
