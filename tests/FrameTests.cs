/*
 * Tests the frame that every level shares, using Level 1: the sliding first bar, the tool clicks,
 * the hand hints, the completion checks, the tool book and the end of the level. Level1Frame
 * builds the level with five tools, plus an optional eraser, then runs three seconds so the intro
 * is over before a test acts. Tests then drive tools by click or drag and read the view's
 * allToolsDic and checkTools, the UI's ToolBookDic and the static
 * BaseGameViewController.AllToolDone. AllToolDone is static, so the tool book test sets it before
 * building the frame.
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

public class FrameTests : GameTest
{
    /// <summary>Level 1's frame with its five tools; the scissors cut the one rope, one arrow waits in the hero.</summary>
    static LevelKit<L1.LevelPageManager, L1.GameViewController, L1.GameUIController> Level1Frame(out Transform rope, bool eraser = false)
    {
        var kit = new LevelKit<L1.LevelPageManager, L1.GameViewController, L1.GameUIController>();
        // The rope sits at (2,1) with a shadow and two Rigidbody2D segments; the knot target is at
        // the same point, so dragging the scissors to rope.position reaches it.
        rope = World.Child(kit.container, "Rope").transform;
        rope.position = new Vector3(2, 1, 0);
        World.Child<SpriteRenderer>(rope, "shadow");
        World.Child<Rigidbody2D>(rope, "1");
        World.Child<Rigidbody2D>(rope, "2");
        var knot = kit.Target("Knot", new Vector3(2, 1, 0), rope);
        kit.Tool("BasketTool", true);
        // The scissors are the only tool here given false and a target, the knot; they also get an
        // armature so the cut animation can be read.
        var scissors = kit.Tool("ScissorlTool", false, knot);
        World.Child<Armature>(scissors.transform, "Blades");
        kit.Tool("ArrowTool", true);
        kit.Tool("MedicineTool", true);
        kit.Tool("WaterTool", true);
        // The eraser becomes a sixth first-bar child with its own completion check, which is why
        // the bar test expects six tools and six checks.
        if (eraser)
        {
            var rubber = World.Child(kit.firstBar, "EraserTool", typeof(Image), typeof(UGUIDrag));
            rubber.AddComponent<UIToolCompleteCheck>();
            rubber.AddComponent<EarserTool>();
        }
        // The arrow starts with its collider off and its inner Arrow hidden; a click on ArrowTool
        // turns both on.
        var arrow = World.Child(kit.view.mainArmature.transform, "Arrow1", typeof(CapsuleCollider2D), typeof(SpriteDrag));
        arrow.GetComponent<CapsuleCollider2D>().enabled = false;
        World.Child(arrow.transform, "Arrow").SetActive(false);
        kit.view.startStory = World.Child<L1.LevelStartStory>(kit.gameView.transform, "StartStory");
        kit.view.finishStory = World.Child<L1.LevelFinishStory>(kit.gameView.transform, "FinishStory");
        kit.view.finishStory.mainSkAnimation = World.Child<SkeletonAnimation>(kit.gameView.transform, "Hero");
        kit.view.useToolInOrder = true;
        kit.Activate();
        kit.page.SendMessage("OnLoadingRemoved");
        // Three seconds let the opening finish; afterwards the first bar has slid to x 90.
        PlayerLoop.Run(3);
        return kit;
    }

    [Fact]
    public void FirstBarSlidesInAndItsToolsSendTheirClickToTheViewAndTheHandHintsShowAndHide()
    {
        var kit = Level1Frame(out _, eraser: true);
        // Keys follow the order of the first bar's children, with the eraser last.
        Assert.Equal(6, kit.ui.tools.Length);
        Assert.Equal(new[] { "BasketTool", "ScissorlTool", "ArrowTool", "MedicineTool", "WaterTool", "EraserTool" }, kit.view.allToolsDic.Keys);
        Assert.Equal(6, kit.view.checkTools.Count);
        // Slid-in positions, each compared to two decimal places: first bar x 90, store button y
        // -60, tool book button x 290.
        Assert.Equal(90, kit.ui.firstBar.anchoredPosition.x, 2);
        Assert.Equal(-60, kit.ui.btnStore.anchoredPosition.y, 2);
        Assert.Equal(290, kit.ui.btnToolBook.anchoredPosition.x, 2);
        Assert.False(InputUtil.CheckMouseOnUI());

        var arrowTool = kit.view.allToolsDic["ArrowTool"];
        // A click tool reacts to the click alone: the arrow is ready, but no drag has begun.
        World.Click(arrowTool);
        var arrow = kit.view.mainArmature.transform.Find("Arrow1");
        Assert.True(arrow.GetComponent<CapsuleCollider2D>().enabled);
        Assert.True(arrow.Find("Arrow").gameObject.activeSelf);
        Assert.False(arrowTool.drager.isDragging);

        // The hand moves from the origin toward (3,0,0), so after 0.5 seconds its x is positive;
        // each hide turns its hint object off at once.
        kit.ui.ShowHandTip(Vector3.zero, new Vector3(3, 0, 0));
        PlayerLoop.Run(0.5f);
        Assert.True(kit.ui.handTip.gameObject.activeSelf);
        Assert.True(kit.ui.handTip.position.x > 0);
        kit.ui.HideHandTip();
        Assert.False(kit.ui.handTip.gameObject.activeSelf);
        kit.ui.ShowHandClickTip(new Vector3(1, 1, 0));
        Assert.True(kit.ui.handClickTip.gameObject.activeSelf);
        kit.ui.HideHandClickTip();
        Assert.False(kit.ui.handClickTip.gameObject.activeSelf);
    }

    [Fact]
    public void ToolStepRunsItsHandlerThenEveryCheckedToolDoneEndsTheLevel()
    {
        var kit = Level1Frame(out var rope);
        var view = kit.view;
        var heard = World.Events("event_hide_progress_indicator");
        // A finished basket step ticks the basket in the tool book and makes the scissors
        // touchable.
        view.ContainerFinish(true);
        PlayerLoop.Run(0.5f);
        Assert.True(kit.ui.ToolBookDic[view.allToolsDic["BasketTool"].gameObject]);
        Assert.True(view.allToolsDic["ScissorlTool"].GetComponent<UIToolCompleteCheck>().touchEnable);

        var scissors = (CollisionTriggerTool)view.allToolsDic["ScissorlTool"];
        var home = scissors.transform.position;
        // While the scissors are still held, the knot's arrow hides at once; 0.3 seconds later the
        // scissors sit on the rope and play "work".
        kit.Drag(scissors, rope.position, release: false);
        Assert.False(rope.Find("Knot/Arrow").gameObject.activeSelf);
        PlayerLoop.Run(0.3f);
        Assert.Equal(rope.position, scissors.transform.position);
        Assert.Equal("work", scissors.GetComponentInChildren<Armature>().currentAnimation);
        // Letting go completes the cut. Within 1.5 seconds the scissors are home, the rope segment
        // is simulated, the knot is destroyed, no target colliders remain and the scissors are
        // ticked.
        scissors.drager.OnEndDrag(new PointerEventData(EventSystem.current));
        PlayerLoop.Run(1.5f);
        Assert.Equal(home, scissors.transform.position);
        Assert.True(rope.Find("1").GetComponent<Rigidbody2D>().simulated);
        Assert.True(rope.Find("Knot") == null);
        Assert.Equal(0, scissors.targetColliderCount);
        Assert.True(kit.ui.ToolBookDic[scissors.gameObject]);
        var arrowCheck = view.allToolsDic["ArrowTool"].GetComponent<UIToolCompleteCheck>();
        Assert.True(arrowCheck.touchEnable && arrowCheck.CouldUse);
        // Arrow, medicine and water checks are still open, so the level is not done.
        Assert.False(BaseGameViewController.AllToolDone);

        // With medicine and water removed from checkTools, the arrow drop is the last check. It
        // sets AllToolDone, loads the map and raises both the unlocked level and currentLv from 1
        // to 2.
        foreach (var name in new[] { "MedicineTool", "WaterTool" })
            view.checkTools.Remove(view.allToolsDic[name].GetComponent<UIToolCompleteCheck>());
        view.OnArrowDrop(view.mainArmature.transform.Find("Arrow1").gameObject);
        PlayerLoop.Run(1);
        Assert.True(BaseGameViewController.AllToolDone);
        Assert.False(arrowCheck.touchEnable);
        Assert.True(PlayerLoop.RunUntil(() => SceneManager.GetActiveScene().name == "MapPage", 6));
        Assert.Equal(2, UnlockManager.instance.GetUnlockMapLevel());
        Assert.Equal(2, UnlockManager.currentLv);
    }

    [Fact]
    public void AStepThatEndsUnderTheFingerTakesTheToolHomeAndCompletesOnce()
    {
        var kit = Level1Frame(out _);
        // A sponge whose hover runs the erase handler with 0.1 as its last argument, counting each
        // completion in done.
        var stain = World.Child<SpriteRenderer>(kit.container, "Stain");
        var sponge = kit.Tool("Sponge", false, kit.Target("Spot", new Vector3(-2, 0, 0), stain.transform));
        int done = 0;
        sponge.onHoverCollisionsEvt.AddListener(() => CommonToolLogicManager.Instance.HandleEraseSpriteRenderer(sponge, () => done++, 0.1f));
        // One frame runs before home is read, so the sponge's start-up has run.
        PlayerLoop.Step();
        var home = sponge.transform.position;
        // The erase finishes while the finger still holds the sponge. It completes once, and the
        // sponge is already back home.
        PopupKit.Drag(sponge, new Vector3(-2, 0, 0), hold: 30, release: false);
        Assert.Equal(1, done);
        Assert.Equal(home, sponge.transform.position);
        // Ending the drag afterwards must not complete the erase again.
        sponge.drager.OnEndDrag(World.Pointer(new Vector3(-2, 0, 0)));
        PlayerLoop.Run(1);
        Assert.Equal(1, done);
    }

    [Fact]
    public void ToolBookShowsATickForEachToolDoneAfterALevelThatHadAllItsToolsDone()
    {
        // Set before the frame is built, so the book opens in the state that follows a level with
        // every tool done.
        BaseGameViewController.AllToolDone = true;
        var kit = Level1Frame(out _);
        var book = World.Prefab("ToolBookPopup", typeof(RectTransform), typeof(ToolBookController)).GetComponent<ToolBookController>();
        book.container = World.Child<RectTransform>(book.transform, "Container");
        // Five book items, each with an icon and a hidden Hook; a visible Hook is the tick.
        for (int i = 0; i < 5; i++)
        {
            var item = World.Child<ToolBookItem>(book.container, "Item" + i);
            item.ToolIcon = World.Image(item.transform, "Icon");
            item.Hook = World.Image(item.transform, "Hook");
            item.Hook.gameObject.SetActive(false);
        }
        kit.view.ContainerFinish(true);
        PlayerLoop.Run(0.5f);

        // couldShowBook drops at once, which guards against a second open while the first is
        // loading.
        kit.ui.ShowBookPopup();
        Assert.False(kit.ui.couldShowBook);
        PlayerLoop.Run(1.5f);
        var opened = Object.FindObjectOfType<ToolBookController>();
        var items = opened.GetComponentsInChildren<ToolBookItem>(true);
        Assert.Same(kit.ui.BookIcons[0], items[0].ToolIcon.sprite);
        // Only the basket, whose step was finished just before, shows a tick; item 0's icon is the
        // UI's first book icon.
        Assert.Equal(new[] { true, false, false, false, false }, items.Select(i => i.Hook.gameObject.activeSelf));
    }

    [Fact]
    public void CompletionCheckShakesWhenLockedClicksOnATapUnlessStoreLockedAndRecordsCompletion()
    {
        // A bare tool with a drag and a completion check, outside any level.
        World.Canvas();
        var go = World.Child(null, "Tool", typeof(Image), typeof(UGUIDrag));
        var check = go.AddComponent<UIToolCompleteCheck>();
        int clicks = 0;
        check.OnClickToolClick.AddListener(() => clicks++);
        PlayerLoop.Step();
        var drag = go.GetComponent<UGUIDrag>();
        var rect = go.GetComponent<RectTransform>();

        // With touch off, a drag is refused and the tool shakes instead. It is off its place at
        // 0.2 seconds and back at zero by 0.7 seconds.
        check.SetTouchEnable(false);
        World.BeginDrag(drag, new PointerEventData(EventSystem.current));
        Assert.False(drag.isDragging);
        PlayerLoop.Run(0.2f);
        Assert.NotEqual(Vector2.zero, rect.anchoredPosition);
        PlayerLoop.Run(0.5f);
        Assert.Equal(Vector2.zero, rect.anchoredPosition);

        // As a click tool, a tap counts as a click, and starting a drag counts as a click too,
        // with no drag; once clickTool is off, the drag begins.
        check.SetTouchEnable(true);
        check.clickTool = true;
        World.Click(go.transform);
        Assert.Equal(1, clicks);
        World.BeginDrag(drag, new PointerEventData(EventSystem.current));
        Assert.Equal(2, clicks);
        Assert.False(drag.isDragging);
        check.clickTool = false;
        World.BeginDrag(drag, new PointerEventData(EventSystem.current));
        Assert.True(drag.isDragging);

        // Complete and CouldUse stay false until SetComplete sets both.
        Assert.False(check.Complete || check.CouldUse);
        check.SetComplete();
        Assert.True(check.Complete && check.CouldUse);

        // A store-locked click tool whose check starts first: the tap opens the store, not the click.
        Prefabs.Store("IapPopUp");
        // The object stays inactive while its parts are added and is activated only after the Iap
        // lock is set, so every part starts with the lock in place. The tap leaves clicks at 2 and
        // opens IapPopUp.
        var locked = World.Child(null, "Locked", typeof(Image), typeof(UGUIDrag));
        locked.SetActive(false);
        var lockedCheck = locked.AddComponent<UIToolCompleteCheck>();
        lockedCheck.clickTool = true;
        lockedCheck.OnClickToolClick.AddListener(() => clicks++);
        locked.AddComponent<CollisionTriggerTool>().lockType = BaseTool.LockType.Iap;
        locked.SetActive(true);
        PlayerLoop.Step();
        World.Click(locked.transform);
        Assert.Equal(2, clicks);
        Assert.NotNull(Object.FindObjectOfType<IapPopUp>());
    }
}
