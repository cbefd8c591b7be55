/*
 * Checks the drag, hover, touch and tween tools, mostly by moving World.Mouse over 2D colliders
 * seen by a main camera or by calling UGUI pointer handlers directly, with PlayerLoop advanced
 * between steps. Each test builds its objects inactive where needed, fills the fields, then
 * activates them so the components start with their settings.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class ToolsTests : GameTest
{

    /// <summary>
    /// A BoxCollider2D with its default 1 by 1 size, centred on the given world point, so mouse
    /// raycasts have something to hit.
    /// </summary>
    static GameObject Sprite2D(string name, Vector3 position)
    {
        var go = new GameObject(name);
        go.transform.position = position;
        go.AddComponent<BoxCollider2D>();
        return go;
    }

    /// <summary>
    /// Fresh pointer data on the current EventSystem, for calling pointer handlers directly.
    /// </summary>
    static PointerEventData Pointer() => new PointerEventData(EventSystem.current);

    [Fact]
    public void SpriteDragWithItsListenerReportsPickHoverAndDropAndGoesHome()
    {
        World.MainCamera();
        var target = Sprite2D("Bow", new Vector3(3, 0, 0));
        var indicator = new GameObject("Indicator");
        var arrow = Sprite2D("Arrow", Vector3.zero);
        arrow.SetActive(false);
        arrow.AddComponent<SpriteDrag>();
        var listener = arrow.AddComponent<SpriteDragHoverListener>();
        listener.specifiedTargets.Add(target.GetComponent<Collider2D>());
        listener.specifiedTargetIndicators.Add(indicator.transform);
        var heard = new List<string>();
        listener.callBack.OnPickEvent.AddListener(go => heard.Add("pick"));
        listener.callBack.OnHoverEnterEvent.AddListener((go, col) => heard.Add("enter " + col.name));
        listener.callBack.OnHoverInEvent.AddListener((go, col) => heard.Add("in"));
        listener.callBack.OnHoverExitEvent.AddListener((go, col) => heard.Add("exit " + col.name));
        listener.callBack.OnHoverOutEvent.AddListener(go => heard.Add("out"));
        listener.callBack.OnDropEvent.AddListener(go => heard.Add("drop"));
        listener.callBack.OnDropInEvent.AddListener((go, col) => heard.Add("drop in " + col.name));
        listener.callBack.OnDropOutEvent.AddListener(go => heard.Add("drop out"));
        arrow.SetActive(true);
        PlayerLoop.Step();

        // Pressing on the arrow picks it up and shows the target's indicator.
        World.Mouse(Vector3.zero, true);
        Assert.True(indicator.activeSelf);
        // Moving onto the bow raises "enter", another move inside raises "in"; leaving raises
        // "exit" and the next move outside raises "out"; coming back and releasing raises "enter",
        // then "drop" and "drop in".
        World.Mouse(new Vector3(3, 0, 0));
        World.Mouse(new Vector3(3.1f, 0, 0));
        World.Mouse(new Vector3(1.5f, 3, 0));
        World.Mouse(new Vector3(1.5f, 3.1f, 0));
        World.Mouse(new Vector3(3, 0, 0));
        World.Mouse(new Vector3(3, 0, 0), false);
        Assert.Equal(new[] { "pick", "enter Bow", "in", "exit Bow", "out", "enter Bow", "drop", "drop in Bow" }, heard);
        Assert.False(indicator.activeSelf);
        // Within half a second after the drop, the arrow is back at the origin where it was picked
        // up.
        PlayerLoop.Run(0.5f);
        Assert.Equal(Vector3.zero, arrow.transform.position);

        heard.Clear();
        // A drag that never touches the bow gives "out" and "drop out" only, with no enter or
        // exit.
        World.Mouse(Vector3.zero, true);
        World.Mouse(new Vector3(-3, 0, 0));
        World.Mouse(new Vector3(-3, 0, 0), false);
        Assert.Equal(new[] { "pick", "out", "drop", "drop out" }, heard);
    }

    [Fact]
    public void ToolsSlidInAfterWakingGoBackToWhereTheyWerePickedUp()
    {
        World.MainCamera();
        var pen = World.Child<UGUIDrag>(World.Canvas().transform, "Pen");
        pen.transform.localPosition = new Vector3(7, 0, 0);
        var net = Sprite2D("Net", new Vector3(7, -2, 0));
        net.AddComponent<SpriteDrag>();
        PlayerLoop.Step();
        // Both tools slide from x 7 to 1.4 after they wake, so their home must be 1.4 rather than
        // where they started.
        pen.transform.DOLocalMoveX(1.4f, 0.5f);
        net.transform.DOLocalMoveX(1.4f, 0.5f);
        PlayerLoop.Run(1);

        World.BeginDrag(pen, World.Pointer(pen.transform.position));
        pen.OnDrag(World.Pointer(new Vector3(3, 3, 0)));
        pen.OnEndDrag(World.Pointer(new Vector3(3, 3, 0)));
        PlayerLoop.Run(0.1f);
        // Taken up again on its way home, it still goes back to where it was first picked up.
        World.BeginDrag(pen, World.Pointer(pen.transform.position));
        pen.OnEndDrag(World.Pointer(pen.transform.position));
        PlayerLoop.Run(0.5f);
        Assert.Equal(1.4f, pen.transform.localPosition.x, 3);

        // The sprite-based net behaves like the UGUI pen: dropped elsewhere, it returns to x 1.4.
        World.Mouse(net.transform.position, true);
        World.Mouse(new Vector3(3, 3, 0));
        World.Mouse(new Vector3(3, 3, 0), false);
        PlayerLoop.Run(0.5f);
        Assert.Equal(1.4f, net.transform.localPosition.x, 3);
    }

    [Fact]
    public void SpriteToolsHoverOnlyWhileDraggedStayInTheirZoneAndAnswerTouches()
    {
        World.MainCamera();
        var hole = Sprite2D("Hole", new Vector3(3, 0, 0));
        var spade = Sprite2D("Spade", Vector3.zero);
        spade.SetActive(false);
        spade.AddComponent<SpriteRenderer>();
        spade.AddComponent<SpriteDrag>();
        var trigger = spade.AddComponent<SpriteCollisionTriggerTool>();
        // The null entry sits beside the hole; the drag below still works with it in the list.
        trigger.cols = new[] { hole.GetComponent<Collider2D>(), null };
        trigger.sendHoverOnce = true;
        int hovers = 0;
        trigger.onHover.AddListener(() => hovers++);
        spade.SetActive(true);
        PlayerLoop.Step();
        // The target collider is off until a drag begins and is turned off again on release.
        Assert.False(hole.GetComponent<Collider2D>().enabled);
        World.Mouse(Vector3.zero, true);
        Assert.True(hole.GetComponent<Collider2D>().enabled);
        World.Mouse(new Vector3(3, 0, 0));
        World.Mouse(new Vector3(3.1f, 0, 0));
        // With sendHoverOnce, two moves over the hole give a single hover, and hoverCollider2D
        // names the hole.
        Assert.Equal(1, hovers);
        Assert.Same(hole.GetComponent<Collider2D>(), trigger.hoverCollider2D);
        World.Mouse(new Vector3(3.1f, 0, 0), false);
        Assert.False(hole.GetComponent<Collider2D>().enabled);

        var zone = Sprite2D("Zone", new Vector3(0, -3, 1));
        // The 2 by 2 zone centred on x 0 spans x from -1 to 1, so dragging the sponge to x 4
        // leaves it clamped at x 1.
        zone.GetComponent<BoxCollider2D>().size = new Vector2(2, 2);
        var sponge = Sprite2D("Sponge", new Vector3(0, -3, 0));
        sponge.SetActive(false);
        sponge.AddComponent<SpriteDrag>();
        var dragTool = sponge.AddComponent<SpriteDragTool>();
        dragTool.dragZone = zone.GetComponent<Collider2D>();
        int moves = 0;
        dragTool.onDragMove.AddListener(() => moves++);
        sponge.SetActive(true);
        PlayerLoop.Step();
        World.Mouse(new Vector3(0, -3, 0), true);
        World.Mouse(new Vector3(4, -3, 0));
        Assert.Equal(1, sponge.transform.position.x, 3);
        Assert.True(moves > 0);
        World.Mouse(new Vector3(4, -3, 0), false);

        var flower = Sprite2D("Flower", new Vector3(-4, 3, 0));
        var touch = flower.AddComponent<SpriteTouch>();
        int downs = 0;
        touch.onDown.AddListener(() => downs++);
        var scale = flower.AddComponent<SpriteTouchScale>();
        PlayerLoop.Step();
        World.Mouse(new Vector3(-4, 3, 0), true);
        PlayerLoop.Run(0.2f);
        // SpriteTouchScale grows the flower to 1.1 while held and brings it back to 1 within 0.2 s
        // of release.
        Assert.Equal(1.1f, flower.transform.localScale.x, 3);
        World.Mouse(new Vector3(-4, 3, 0), false);
        PlayerLoop.Run(0.2f);
        Assert.Equal(1f, flower.transform.localScale.x, 3);
        // With touch disabled, a further press raises no onDown, so the count stays at 1.
        touch.touchEnable = false;
        World.Mouse(new Vector3(-4, 3, 0), true);
        World.Mouse(new Vector3(-4, 3, 0), false);
        Assert.Equal(1, downs);
    }

    [Fact]
    public void TriggerListenerReportsEnterStayAndExitOfItsListedCollidersOnly()
    {
        var basket = Sprite2D("Basket", Vector3.zero);
        basket.GetComponent<Collider2D>().isTrigger = true;
        var apple = Sprite2D("Apple", new Vector3(5, 0, 0));
        var stone = Sprite2D("Stone", new Vector3(5, 5, 0));
        var pear = Sprite2D("Pear", new Vector3(-5, 0, 0));
        var listener = basket.AddComponent<TriggerListener>();
        // Apple is listed through the array and Pear through addCollider, while Stone is not
        // listed and is never reported though it overlaps.
        listener.targetListenColliders = new[] { apple.GetComponent<Collider2D>() };
        listener.addCollider(pear.GetComponent<Collider2D>());
        var heard = new List<string>();
        listener.callBack2O.onTriggerEnter2D.AddListener((a, b) => heard.Add("enter " + a.name));
        listener.callBack2O.onTriggerStay2D.AddListener((a, b) => heard.Add("stay " + a.name));
        listener.callBack2O.onTriggerExit2D.AddListener((a, b) => heard.Add("exit " + a.name));
        PlayerLoop.Step();

        apple.transform.position = new Vector3(0.5f, 0, 0);
        stone.transform.position = new Vector3(-0.5f, 0, 0);
        // Overlap gives "enter" on the first step and "stay" on the second; moving away gives
        // "exit".
        PlayerLoop.Step();
        PlayerLoop.Step();
        apple.transform.position = new Vector3(5, 0, 0);
        PlayerLoop.Step();
        Assert.Equal(new[] { "enter Apple", "stay Apple", "exit Apple" }, heard);
        pear.transform.position = new Vector3(0, 0.5f, 0);
        PlayerLoop.Step();
        Assert.Equal("enter Pear", heard[heard.Count - 1]);
    }

    [Fact]
    public void SlideGestureSnapsToItsTargetAndLineDragRevealsForwardOnly()
    {
        World.MainCamera();
        var to = Sprite2D("To", new Vector3(3, 0, 0));
        to.AddComponent<SpriteRenderer>();
        var from = Sprite2D("From", Vector3.zero);
        from.SetActive(false);
        from.AddComponent<SpriteRenderer>();
        from.AddComponent<SpriteDrag>();
        var listener = from.AddComponent<SpriteDragHoverListener>();
        var gesture = new GameObject("Gesture").AddComponent<SlideTriggerGesture>();
        gesture.dragFrom = listener;
        gesture.dragTo = to.GetComponent<Collider2D>();
        bool finished = false;
        gesture.OnFinished += g => finished = true;
        from.SetActive(true);
        PlayerLoop.Step();
        // The drag is released short of the target, at (2.9, 0.2); within 0.6 s the gesture has
        // finished, both objects share one position and the dragged sprite has faded to alpha 0.
        World.Mouse(Vector3.zero, true);
        World.Mouse(new Vector3(2.8f, 0, 0));
        World.Mouse(new Vector3(2.9f, 0.2f, 0), false);
        PlayerLoop.Run(0.6f);
        Assert.True(finished);
        Assert.True(to.transform.position == from.transform.position);
        Assert.Equal(0f, from.GetComponent<SpriteRenderer>().color.a, 3);

        var paper = new GameObject("Paper");
        var mask = paper.AddComponent<SpriteMask>();
        mask.maskSize = new Rect(0, 0, 1, 1);
        var pen = World.Child<LineDrag>(paper.transform, "Pen");
        pen.finishTransform = World.Child(paper.transform, "End").transform;
        pen.finishTransform.localPosition = new Vector3(4, 0, 0);
        bool lineDone = false;
        pen.OnFinished += () => lineDone = true;
        PlayerLoop.Step();
        World.Mouse(Vector3.zero);
        pen.OnDown();
        // The pen follows the mouse along x only: (2, 1) puts it at (2, 0), and a later move back
        // to x 1 leaves it at 2.
        World.Mouse(new Vector3(2, 1, 0));
        pen.OnMove();
        Assert.True(new Vector3(2, 0, 0) == pen.transform.localPosition);
        World.Mouse(new Vector3(1, 0, 0));
        pen.OnMove();
        Assert.True(new Vector3(2, 0, 0) == pen.transform.localPosition);
        PlayerLoop.Step();
        // A frame later the mask has grown to the pen's x of 2.
        Assert.Equal(2, mask.maskSize.x, 3);
        // At x 2.9 the line already counts as finished, though finishTransform sits at x 4.
        World.Mouse(new Vector3(2.9f, 0, 0));
        pen.OnMove();
        Assert.True(lineDone);
    }

    [Fact]
    public void SmallToolsTouchSeparateLeanAndCarryAsTheirCallersAsk()
    {
        var canvas = World.Canvas();
        var touchTool = World.Child<TouchTool>(canvas.transform, "Touch");
        World.Child(touchTool.transform, "Button", typeof(Image), typeof(UITouchScale));
        int touches = 0;
        touchTool.OnTouchDown.AddListener(() => touches++);
        PlayerLoop.Step();
        var button = touchTool.GetComponentInChildren<UITouchScale>();
        // The first press comes before SetTouchEnable(true) and is not counted, so only the second
        // one is.
        button.OnPointerDown(Pointer());
        touchTool.SetTouchEnable(true);
        PlayerLoop.Step();
        button.OnPointerDown(Pointer());
        Assert.Equal(1, touches);

        var sperate = World.Child<SperateTool>(canvas.transform, "Tongs");
        sperate.left = World.Child<RectTransform>(sperate.transform, "L");
        sperate.right = World.Child<RectTransform>(sperate.transform, "R");
        bool moved = false;
        // Once OnPick and OnMoveToTarget have run their tweens, the callback has fired, the right
        // part is turned 180 degrees and the left part sits at x -38.
        sperate.OnPick();
        sperate.OnMoveToTarget(() => moved = true);
        PlayerLoop.Run(0.6f);
        Assert.True(moved);
        Assert.Equal(180, sperate.right.localEulerAngles.z, 1);
        Assert.Equal(-38, sperate.left.anchoredPosition.x, 2);

        var lean = new GameObject("Bucket");
        lean.AddComponent<BoxCollider2D>();
        var leanTool = lean.AddComponent<GravityLeanTool>();
        leanTool.endEulerAngles = -30;
        bool leaned = false;
        leanTool.onFinished += () => leaned = true;
        var leanEvents = World.Events("EVENT_HIDE_LEAN");
        PlayerLoop.Step();
        leanTool.begin();
        // Tilting the device makes the bucket lean to -30 degrees, which Unity reports as about
        // 330, and EVENT_HIDE_LEAN is sent once.
        Input.acceleration = new Vector3(0.5f, 0, 0);
        Assert.True(PlayerLoop.RunUntil(() => leaned, 2));
        Assert.InRange(lean.transform.localEulerAngles.z, 329f, 331f);
        Assert.Single(leanEvents);

        var tweezer = World.Child<TweezerLogic>(canvas.transform, "Tweezer");
        tweezer.tweezerItemImage = World.Image(tweezer.transform, "Item");
        PlayerLoop.Step();
        var herb = Sprite.Create(new Texture2D(10, 20), new Rect(0, 0, 10, 20), Vector2.zero);
        tweezer.AddItem(herb);
        Assert.Same(herb, tweezer.tweezerItemImage.sprite);
        // AddItem gives the image the sprite and its native 10 by 20 size; ClearItem makes the
        // image clear.
        Assert.Equal(new Vector2(10, 20), tweezer.tweezerItemImage.rectTransform.sizeDelta);
        tweezer.ClearItem();
        Assert.Equal(Color.clear, tweezer.tweezerItemImage.color);
        tweezer.AddItem(herb, 0.8f, false);
        PlayerLoop.Step();
        // Clearing and adding again at scale 0.8 still leaves the image at 0.8 one frame later.
        tweezer.ClearItem();
        tweezer.AddItem(herb, 0.8f, false);
        PlayerLoop.Step();
        Assert.Equal(0.8f, tweezer.tweezerItemImage.transform.localScale.x, 3);

        var plateObject = World.Child(canvas.transform, "Plate", typeof(RectTransform));
        World.Image(plateObject.transform, "Slot1");
        var plate = plateObject.AddComponent<TweezerPlate>();
        // The plate hides itself as soon as the component is added.
        Assert.False(plateObject.activeSelf);
        plate.Show();
        PlayerLoop.Run(0.6f);
        // Show slides the plate to x -180 within 0.6 s, AddSpriteToPlate puts the sprite on its
        // slot image, and Hide deactivates it once its tween ends.
        Assert.Equal(-180, plateObject.GetComponent<RectTransform>().anchoredPosition.x, 2);
        plate.AddSpriteToPlate(Vector3.zero, herb);
        Assert.Same(herb, plateObject.GetComponentInChildren<Image>().sprite);
        plate.Hide();
        PlayerLoop.Run(0.6f);
        Assert.False(plateObject.activeSelf);
    }

    [Fact]
    public void ShakeScalesScrollFramesMasksAndTransfersWorkOnTheirTargets()
    {
        var shaker = new GameObject("Shaker").AddComponent<ShakeEvent>();
        shaker.time = 1;
        shaker.BeginShake();
        PlayerLoop.Run(1.1f);
        // At 1.1 s, past its time of 1, the shaker's scale still differs from one, until StopShake
        // is called.
        Assert.NotEqual(Vector3.one, shaker.transform.localScale);
        shaker.StopShake();

        var canvas = World.Canvas();
        var press = World.Child(canvas.transform, "Press", typeof(Image), typeof(UITouchScale)).GetComponent<UITouchScale>();
        World.Sound("UI/button_common", 0.3f);
        var presses = new List<string>();
        press.onTouchDown.AddListener(() => presses.Add("down"));
        press.onTouchUp.AddListener(() => presses.Add("up"));
        press.onTouchClick.AddListener(() => presses.Add("click"));
        PlayerLoop.Step();
        press.OnPointerDown(Pointer());
        press.OnPointerUp(Pointer());
        press.OnPointerClick(Pointer());
        // UITouchScale reports down, up and click in that order and plays the button sound,
        // registered as 0.3 s long.
        Assert.Equal(new[] { "down", "up", "click" }, presses);
        Assert.True(World.Playing("UI/button_common"));

        var scroll = World.Child<ScrollRect>(canvas.transform, "Scroll");
        scroll.horizontalNormalizedPosition = 0.5f;
        var right = World.Child(canvas.transform, "Right", typeof(Image), typeof(Button)).AddComponent<ScrollButtonController>();
        right.scrollRect = scroll;
        right.direction = ScrollButtonController.Direction.RightBtn;
        PlayerLoop.Step();
        right.GetComponent<Button>().OnPointerClick(Pointer());
        PlayerLoop.Run(0.5f);
        // One right-button click moves the scroll by 0.1, from 0.5 to 0.6.
        Assert.Equal(0.6f, scroll.horizontalNormalizedPosition, 3);

        var frames = new GameObject("Frames");
        frames.AddComponent<SpriteRenderer>();
        var display = frames.AddComponent<DisplaySpriteFrames>();
        display.displaySpriteList = new[] { Sprite.Create(new Texture2D(2, 2), new Rect(0, 0, 2, 2), Vector2.zero), Sprite.Create(new Texture2D(2, 2), new Rect(0, 0, 2, 2), Vector2.zero) };
        var objects = new GameObject("Objects").AddComponent<DisplayGameObjects>();
        World.Child(objects.transform, "A");
        World.Child(objects.transform, "B");
        PlayerLoop.Step();
        // Setting both indices to 1 shows the second sprite and leaves only the second child
        // active, whose sibling index GetIndexInParent returns.
        display.displayIndex = 1;
        objects.displayIndex = 1;
        PlayerLoop.Step();
        Assert.Same(display.displaySpriteList[1], frames.GetComponent<SpriteRenderer>().sprite);
        Assert.False(objects.transform.GetChild(0).gameObject.activeSelf);
        Assert.True(objects.transform.GetChild(1).gameObject.activeSelf);
        Assert.Equal(1, DisplayGameObjects.GetIndexInParent(objects.transform.GetChild(1).gameObject));

        var maskObject = new GameObject("Mask");
        var mask = maskObject.AddComponent<SpriteMask>();
        var tweener = maskObject.AddComponent<SpriteMaskTweener>();
        var rectMask = maskObject.AddComponent<SpriteTextureRectMask>();
        var rectTweener = maskObject.AddComponent<SpriteTextureRectMaskTweener>();
        tweener.mask = mask;
        tweener.targetRect = new Rect(0, 0, 4, 2);
        rectTweener.targetRect = new Rect(0, 0, 0.5f, 1);
        bool masked = false;
        tweener.OnComplete.AddListener(() => masked = true);
        PlayerLoop.Step();
        tweener.play();
        rectTweener.play();
        PlayerLoop.Run(1.1f);
        // Within 1.1 s both mask tweeners reach their target widths, 4 and 0.5, and OnComplete
        // fires.
        Assert.True(masked);
        Assert.Equal(4, mask.maskSize.width, 3);
        Assert.Equal(0.5f, rectMask.maskSize.width, 3);

        var oldArm = new GameObject("Arm");
        var oldBone = World.Child(oldArm.transform, "bone");
        var col = World.Child<BoxCollider2D>(oldBone.transform, "hit");
        var newArm = new GameObject("ArmNew");
        var newBone = World.Child(newArm.transform, "bone");
        var transfer = new GameObject("Transfer").AddComponent<TargetColliderTransfer>();
        transfer.source = oldArm.transform;
        transfer.target = newArm.transform;
        // StartSet moves the "hit" collider from the old armature's bone onto the new armature's
        // bone of the same name, and renames the source to "Arm_old".
        transfer.StartSet();
        Assert.Same(newBone.transform, col.transform.parent);
        Assert.Equal("Arm_old", oldArm.name);
    }

    [Fact]
    public void ControlPadReportsItsPedalsTouchesAndHoldsEveryFrameWhileHeld()
    {
        var canvas = World.Canvas();
        var padObject = World.Child(canvas.transform, "Pad", typeof(RectTransform));
        // The pad stays inactive until circleDrag is set, so it starts with its drag handle
        // already in place.
        padObject.SetActive(false);
        var pad = padObject.AddComponent<ControlPad>();
        pad.circleDrag = World.Child(padObject.transform, "Circle", typeof(RectTransform), typeof(UGUIDrag)).GetComponent<UGUIDrag>();
        var button = World.Child<UITouchScale>(padObject.transform, "Speed");
        padObject.SetActive(true);
        var heard = new List<string>();
        int holds = 0;
        // Each callback gets the touched button's transform, which is why the names read "Speed".
        pad.OnTouchDown = t => heard.Add("down " + t.name);
        pad.OnTouchUp = t => heard.Add("up " + t.name);
        pad.OnClick = t => heard.Add("click " + t.name);
        pad.OnTouchDownHold = t => holds++;
        PlayerLoop.Step();

        button.OnPointerDown(Pointer());
        PlayerLoop.Run(0.1f);
        button.OnPointerUp(Pointer());
        button.OnPointerClick(Pointer());
        PlayerLoop.Run(0.1f);
        Assert.Equal(new[] { "down Speed", "up Speed", "click Speed" }, heard);
        // The hold callback fires once per frame while the button is held, so 0.1 s held gives a
        // count in the 5 to 7 range.
        Assert.InRange(holds, 5, 7);
        World.BeginDrag(pad.circleDrag, Pointer());
        Assert.True(pad.circleDrag.isDragging);
    }
}
