/*
 * Plays the Level4 scene from start to finish, then the closing scene that follows it, then the
 * check-list popup. Each test builds its scene objects by hand with the World, PopupKit and
 * LevelKit helpers, fills the view controller's fields, wires its hover callbacks, and only then
 * calls Activate. After that, PlayerLoop advances time between taps and drags, and the test
 * asserts on the positions, colours, saved prefs and scene changes that the game code produces.
 * DragPath, ArmatureWithRegions, Touch and UiTool are builders shared by the level test.
 */
using System.IO;
using Bone2D;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using L4 = Level4;

public class Level4Tests : GameTest
{
    /// <summary>Drags a uGUI tool from where it stands through the given world points, and lets it go.</summary>
    static void DragPath(Component tool, params Vector3[] points)
    {
        var drag = tool.GetComponent<UGUIDrag>();
        var from = tool.transform.position;
        World.BeginDrag(drag, World.Pointer(from));
        foreach (var to in points)
        {
            for (int i = 1; i <= 10; i++)
            {
                // i/10f runs from 0.1 to 1.0, so the last call lands exactly on the leg's end
                // point.
                drag.OnDrag(World.Pointer(Vector3.Lerp(from, to, i / 10f)));
                PlayerLoop.Step();
            }
            // The end of one leg is the start of the next, and OnEndDrag is sent at the final
            // point.
            from = to;
        }
        drag.OnEndDrag(World.Pointer(from));
    }

    /// <summary>
    /// Walks the path, reusing a child that already exists for each leading name or creating it. It
    /// adds the Armature under the last name, with a "slots" child holding "sky" and "hill" Slots,
    /// each with a "Dot" child. For "photoframe/slots/painting" under frame, it creates photoframe
    /// and slots, then adds the "painting" Armature.
    /// </summary>
    static Armature ArmatureWithRegions(Transform parent, string path)
    {
        var names = path.Split('/');
        for (int i = 0; i < names.Length - 1; i++) parent = (parent.Find(names[i]) ?? World.Child(parent, names[i]).transform);
        var arm = World.Child<Armature>(parent, names[names.Length - 1]);
        var slots = World.Child(arm.transform, "slots").transform;
        foreach (var region in new[] { "sky", "hill" })
            World.Child(World.Child<Slot>(slots, region).transform, "Dot");
        return arm;
    }

    /// <summary>
    /// The touch starts disabled, so a later assert that touchEnable is true shows the level turned
    /// it on.
    /// </summary>
    static SpriteTouch Touch(Transform parent, string name, Vector3 at)
    {
        var touch = World.Child(parent, name, typeof(BoxCollider2D)).AddComponent<SpriteTouch>();
        touch.transform.position = at;
        touch.touchEnable = false;
        return touch;
    }

    /// <summary>
    /// Places the tool at x=-600 on the canvas at the given y, aimed at the given targets, with a
    /// drag trigger radius of 0.2.
    /// </summary>
    static CollisionTriggerTool UiTool(Transform canvas, string name, float y, params Transform[] targets)
    {
        var tool = PopupKit.Tool(canvas, name, new Vector3(-600, y, 0), targets);
        tool.GetComponent<UGUIDrag>().triggerRadius = 0.2f;
        return tool;
    }

    [Fact]
    public void Level4PaintsTheLineColoursAndSavesThePictureThenFramesNailsAndHangsItToLevelComplete()
    {
        // Unlocks Level4 first; the final assert expects the unlocked map level to reach 5.
        UnlockManager.instance.SaveMapSceneUnlocked("Level4");
        var kit = new LevelKit<L4.LevelPageManager, L4.GameViewController, L4.GameUIController>();
        var view = kit.view;
        var c = kit.container;
        var canvas = kit.canvas.transform;
        var paintTouch = Touch(c, "paintTouch", new Vector3(-4, -3, 0));
        var wall = ArmatureWithRegions(c, "painting_wall");
        var wallTarget = World.Child(wall.transform, "Target", typeof(BoxCollider2D)).transform;
        wallTarget.position = new Vector3(4, 3, 0);
        World.Child(wallTarget, "Arrow");
        var frame = World.Child(c, "paintFrame").transform;
        var paintArm = ArmatureWithRegions(frame, "photoframe/slots/painting");
        var photoframe = World.Child<Slot>(frame.Find("photoframe/slots"), "photoframe");
        var painting = World.Child(c, "painting").transform;
        // The painting starts flat (y scale 0); the test expects it to open to 1 after the first
        // tap and close back to 0 after saving.
        painting.localScale = new Vector3(1, 0, 1);
        var close = World.Child(painting, "Close", typeof(SpriteRenderer)).AddComponent<DisplaySpriteFrames>();
        close.displaySpriteList = new[] { PopupKit.AnySprite, PopupKit.AnySprite };
        var lineSlot = World.Child<Slot>(World.Child(World.Child(painting, "painting").transform, "slots").transform, "line");
        World.Child(lineSlot.transform, "Line", typeof(SpriteRenderer));
        // The line starts hidden and is expected to show frame 0 once the pen has covered the
        // check points.
        lineSlot.displayIndex = -1;
        // Builds the Regions armature beside the kit's Main armature and makes it the main one.
        // Main is detached before Destroy because Unity defers destruction to the end of the
        // frame, and detaching removes it from the hierarchy at once.
        var regions = ArmatureWithRegions(view.mainArmature.transform.parent, "Regions").transform.Find("slots");
        view.mainArmature.transform.SetParent(null);
        Object.Destroy(view.mainArmature.gameObject);
        view.mainArmature = regions.parent.GetComponent<Armature>();
        view.paintArmInTool = ArmatureWithRegions(c, "ToolPainting");
        view.paintFrame = frame;
        view.bottomUI = World.Child<RectTransform>(canvas, "BottomUI");
        view.btnHome = canvas.Find("HomeBtn") as RectTransform;
        view.btnStore = canvas.Find("StoreBtn") as RectTransform;
        view.btnMoregame = canvas.Find("MoreBtnInGame") as RectTransform;
        view.FinishPaintTouch = Touch(c, "FinishPaintTouch", new Vector3(-2, -3, 0));
        view.NailTouch = Touch(c, "NailTouch", new Vector3(0, -3, 0));
        view.nailTrans = World.Child(c, "Nail").transform;
        view.Mask = World.Child(c, "Mask");
        view.missParticle = World.Child<ParticleSystem>(c, "Miss");
        view.paintParticle = World.Child<ParticleSystem>(c, "PaintParticle");
        view.secondIconParticle = World.Child<ParticleSystem>(canvas, "IconParticle");
        // Each colour differs in red (i/15), so index 2 has red ≈ 0.133, which is the value later
        // expected in the "sky0" pref.
        for (int i = 0; i < view.PaintColors.Length; i++) view.PaintColors[i] = new Color(i / 15f, 0.5f, 0.25f, 1);

        view.line = World.Child(c, "LinePainter").AddComponent<RenderTexturePainter>();
        view.line.gameObject.AddComponent<PaintCompleteChecker>().checkData = ScriptableObject.CreateInstance<ScribbleCheckData>();
        // Adds five check points at x = -2 … 2 on y=0; the pen drag from -2.2 to 2.2 crosses every
        // one of them.
        for (int i = 0; i < 5; i++) view.line.GetComponent<PaintCompleteChecker>().checkData.checkPoints.Add(new Vector2(i - 2, 0));
        var pen = World.Child(canvas, "Pen", typeof(Image), typeof(UGUIDrag));
        // The pen is kept inactive while ScribbleTool is added and its painter set. Unity delays
        // Awake on an inactive object until it is activated, so the tool wakes with painter
        // already assigned.
        pen.SetActive(false);
        pen.transform.localPosition = new Vector3(-600, 0, 0);
        view.PenTool = pen.AddComponent<ScribbleTool>();
        view.PenTool.painter = view.line;
        pen.SetActive(true);

        view.PaintTool = UiTool(canvas, "PaintTool", 1, kit.Target("Easel", new Vector3(3, 0, 0)));
        view.FrameTool = UiTool(canvas, "FrameTool", 2, kit.Target("FrameSpot", new Vector3(3, 1, 0)));
        // Four holes sit at x = -1.5 … 1.5 (y 2) and four nail slots on the same x at y -1.5. Each
        // target is a child of its hole or slot.
        var holes = new Transform[4];
        var nails = new Transform[4];
        for (int i = 0; i < 4; i++)
        {
            var hole = World.Child(c, "Hole" + i, typeof(SpriteRenderer)).transform;
            // Holes start invisible; after nailing, Hole0 is expected to be opaque.
            hole.GetComponent<SpriteRenderer>().color = Color.clear;
            holes[i] = kit.Target("HoleTarget", new Vector3(i - 1.5f, 2, 0), hole);
            var nailSlot = World.Child<Slot>(c, "NailSlot" + i).transform;
            nailSlot.GetComponent<Slot>().color = Color.clear;
            World.Child(nailSlot, "nial");
            nails[i] = kit.Target("NailTarget", new Vector3(i - 1.5f, -1.5f, 0), nailSlot);
        }
        view.NailTool = UiTool(canvas, "NailTool", 3, holes);
        view.HammerTool = UiTool(canvas, "HammerTool", 4, nails);
        World.Child<Armature>(view.HammerTool.transform, "Swing");
        World.Child<ParticleSystem>(view.HammerTool.transform, "Burst");
        // The finished picture is a SpriteDrag whose hover listener reacts only to the wall
        // target's collider.
        var picture = World.Child(c, "PaintDragTool", typeof(BoxCollider2D), typeof(SpriteDrag), typeof(SpriteDragHoverListener));
        picture.transform.position = new Vector3(0, 0.5f, 0);
        view.PaintDragTool = picture.GetComponent<SpriteDrag>();
        var pictureListener = picture.GetComponent<SpriteDragHoverListener>();
        pictureListener.specifiedTargets.Add(wallTarget.GetComponent<Collider2D>());
        pictureListener.callBack.OnHoverEnterEvent.AddListener(view.OnPaintDragHover);
        var hovers = new System.Collections.Generic.Dictionary<CollisionTriggerTool, System.Action<CollisionTriggerTool>>
        {
            { view.PaintTool, view.OnPaintToolHover }, { view.FrameTool, view.OnFrameToolHover },
            { view.NailTool, view.OnNailToolHover }, { view.HammerTool, view.OnHammerToolHover },
        };
        // Maps each tool to its own view hover handler; t is copied so each lambda calls its
        // handler with its own tool.
        foreach (var pair in hovers) { var t = pair.Key; t.onHoverCollisionsEvt.AddListener(() => pair.Value(t)); }
        // These start clear and are asserted white later, which shows each step revealed its part.
        paintArm.color = photoframe.color = wall.color = Color.clear;
        view.startStory = World.Child<L4.LevelStartStory>(kit.gameView.transform, "StartStory");
        view.startStory.storyData = new TextAsset("voice,text,role,animation,interaction\n,,,55,0\n");
        view.finishStory = World.Child<L4.LevelFinishStory>(kit.gameView.transform, "FinishStory");
        kit.Activate();

        // Starts the level. After 2 s the test expects the miss particle playing, the store button
        // at y=-60 and the paint touch enabled.
        kit.page.SendMessage("OnLoadingRemoved");
        PlayerLoop.Run(2);
        Assert.True(view.missParticle.isPlaying);
        Assert.Equal(-60, view.btnStore.anchoredPosition.y, 2);
        Assert.True(paintTouch.touchEnable);

        // Tapping opens the painting and slides the pen in to x=140. Dragging it across the check
        // points shows the line, removes the pen and raises the bottom UI to y=360.
        World.Tap(paintTouch);
        PlayerLoop.Run(1.2f);
        Assert.Equal(1, painting.localScale.y, 3);
        Assert.Equal(140, ((RectTransform)pen.transform).anchoredPosition.x, 2);
        DragPath(view.PenTool, new Vector3(-2.2f, 0, 0), new Vector3(2.2f, 0, 0));
        PlayerLoop.Run(1.2f);
        Assert.Equal(0, lineSlot.displayIndex);
        Assert.True(pen == null);
        Assert.Equal(360, view.bottomUI.anchoredPosition.y, 2);

        // The palette entries are built only now, under the raised bottom UI; entry 2 is picked
        // below.
        var palette = World.Child(view.bottomUI, "Palette").transform;
        for (int i = 0; i < 3; i++) World.Child(palette, "Colour" + i, typeof(RectTransform));
        // PaintFinish leaves sky white, and touching sky before a colour is chosen keeps it white.
        view.PaintFinish();
        Assert.Equal(Color.white, regions.Find("sky").GetComponent<Slot>().color);
        view.OnPaintTouch(regions.Find("sky").GetComponent<Slot>());
        Assert.Equal(Color.white, regions.Find("sky").GetComponent<Slot>().color);
        // After colour 2 is picked, touching sky colours both the Regions slot and the wall's sky
        // slot.
        view.OnChangeColor(palette.GetChild(2).gameObject);
        view.OnPaintTouch(regions.Find("sky").GetComponent<Slot>());
        PlayerLoop.Run(0.3f);
        Assert.Equal(view.PaintColors[2], regions.Find("sky").GetComponent<Slot>().color);
        Assert.Equal(view.PaintColors[2], wall.transform.Find("slots/sky").GetComponent<Slot>().color);
        // The second PaintFinish is expected to save the chosen colour, with its red channel
        // stored under "sky0".
        view.PaintFinish();
        Assert.Equal(view.PaintColors[2].r, PlayerPrefs.GetFloat("sky0"), 3);
        PlayerLoop.Run(2.5f);
        Assert.Equal(0, painting.localScale.y, 3);

        // Each tool is dragged onto its first target; the painting armature and then the frame
        // turn white.
        DragPath(view.PaintTool, view.PaintTool.colliders[0].transform.position);
        PlayerLoop.Run(1.5f);
        Assert.Equal(Color.white, paintArm.color);
        DragPath(view.FrameTool, view.FrameTool.colliders[0].transform.position);
        PlayerLoop.Run(1.5f);
        Assert.Equal(Color.white, photoframe.color);
        World.Tap(view.FinishPaintTouch);
        PlayerLoop.Run(1.2f);
        // The nail tool is dragged from 2 units above each hole down onto it. After the last hole
        // its target is gone and Hole0's sprite is opaque.
        foreach (var hole in holes)
        {
            DragPath(view.NailTool, hole.position + Vector3.up * 2, hole.position);
            PlayerLoop.Run(0.8f);
        }
        Assert.True(holes[3] == null);
        Assert.Equal(1, c.Find("Hole0").GetComponent<SpriteRenderer>().color.a, 3);
        PlayerLoop.Run(0.5f);
        // The hammer is dragged from 2.5 units above each nail, which is expected to hide
        // NailSlot3's "nial" child and enable the NailTouch.
        foreach (var nail in nails)
        {
            DragPath(view.HammerTool, nail.position + Vector3.up * 2.5f, nail.position);
            PlayerLoop.Run(1.6f);
        }
        Assert.False(c.Find("NailSlot3/nial").gameObject.activeSelf);
        Assert.True(view.NailTouch.touchEnable);
        World.Tap(view.NailTouch);
        PlayerLoop.Run(1.2f);
        Assert.True(picture.GetComponent<BoxCollider2D>().enabled);

        // The picture is dragged with simulated mouse input rather than uGUI events: press over
        // the picture, move over the wall target, release.
        Input.mousePosition = Camera.main.WorldToScreenPoint(picture.transform.position);
        Input.SetMouseButton(0, true);
        PlayerLoop.Step();
        Input.mousePosition = Camera.main.WorldToScreenPoint(wallTarget.position);
        PlayerLoop.Step();
        Input.SetMouseButton(0, false);
        PlayerLoop.Run(0.5f);
        // Hanging the picture shows the wall. The map scene must open within 6 s with level 5
        // unlocked.
        Assert.Equal(Color.white, wall.color);
        Assert.True(PlayerLoop.RunUntil(() => SceneManager.GetActiveScene().name == "MapPage", 6));
        Assert.Equal(5, UnlockManager.instance.GetUnlockMapLevel());
    }

    [Fact]
    public void ClosingSceneColoursTheWallAsSavedPlaysTheStoryAndSummaryThenCountsTheCompletion()
    {
        // Saves sky0 … sky3 as r, g, b, a. The wall's sky slot is expected to take (0.1, 0.2, 0.3,
        // 1), while hill, with no saved values, keeps its colour.
        World.Sound("Summary/1", 0.5f);
        Prefabs.Store("MiniIapPopup", IapPopUp.IapShopType.Full_Level);
        Prefabs.SceneLock();
        PlayerPrefs.SetFloat("sky0", 0.1f);
        PlayerPrefs.SetFloat("sky1", 0.2f);
        PlayerPrefs.SetFloat("sky2", 0.3f);
        PlayerPrefs.SetFloat("sky3", 1f);
        // Runs the closing scene with Level6's finish page. The kit's GameView is destroyed at
        // once and replaced by one holding FinishGameViewController, built inactive until its
        // fields are filled.
        var kit = new LevelKit<Level6.FinishPageManager, L4.GameViewController, FinishUIController>();
        Object.DestroyImmediate(kit.gameView);
        var gameView = new GameObject("GameView");
        gameView.SetActive(false);
        var finish = gameView.AddComponent<FinishGameViewController>();
        finish.WallArm = ArmatureWithRegions(gameView.transform, "Wall").transform;
        finish.Mask = World.Image(kit.canvas.transform, "Flash");
        finish.missParticle = World.Child<ParticleSystem>(gameView.transform, "Miss");
        finish.story = World.Child<Level6.LevelStartStory>(gameView.transform, "Story");
        finish.story.storyData = new TextAsset("voice,text,role,animation,interaction\n,,,77,0\n,,,viki1,0\n");
        var summary = World.Child(kit.canvas.transform, "Summary", typeof(RectTransform));
        World.Child(summary.transform, "Mask", typeof(RectTransform));
        var textBg = World.Image(summary.transform, "TextBG");
        World.Image(textBg.transform, "bg");
        World.Text(textBg.transform, "Text");
        World.Image(summary.transform, "FrontBG");
        World.Image(summary.transform, "TextMask");
        World.Child(summary.transform, "SkipNextBtn", typeof(Image), typeof(UITouchScale));
        summary.SetActive(false);
        finish.nextSummary = summary.AddComponent<SummaryDisplayUI1>();
        finish.nextSummary.soundPath = "Summary/";
        finish.nextSummary.displayStrings.Add("The end");
        // The page's view link is cleared; the asserts expect the page, once active, to hold
        // finish as its controller and level index 6.
        kit.page.baseGameViewController = null;
        gameView.SetActive(true);
        kit.Activate();
        Assert.Equal(6, kit.page.currentLevelIndex);
        Assert.Same(finish, kit.page.gameViewController);

        kit.page.SendMessage("OnLoadingRemoved");
        PlayerLoop.Run(2);
        Assert.False(summary.activeSelf);
        Assert.Equal(new Color(0.1f, 0.2f, 0.3f, 1), finish.WallArm.Find("slots/sky").GetComponent<Slot>().color);
        Assert.Equal(new Color(255, 255, 255, 255), finish.WallArm.Find("slots/hill").GetComponent<Slot>().color);
        // Approves the all-levels purchase and clicks it on the IAP popup; after this the wall is
        // expected to go and the summary to show.
        PluginManager.Instance.iapPlugin.ApprovePurchase(UnlockManager.all_level);
        IapPopUp.Instance.OnClickGetAllLevel();
        PlayerLoop.Run(1.5f);
        Assert.True(PlayerLoop.RunUntil(() => finish.missParticle.isPlaying, 2));
        Assert.True(finish.WallArm == null);
        Assert.True(summary.activeSelf);
        // The summary must reach "The end", then the map scene opens and one completion is
        // counted.
        Assert.True(PlayerLoop.RunUntil(() => finish.nextSummary._nextText.text == "The end", 6));
        Assert.True(PlayerLoop.RunUntil(() => SceneManager.GetActiveScene().name == "MapPage", 5));
        Assert.Equal(1, UnlockManager.instance.GetLvCompleteCount());
    }

    [Fact]
    public void CheckListShowsItsBookWithTheStepsHidden()
    {
        World.Canvas();
        // Writes a 12×8 PNG where the popup's book image is expected; the bg sprite's width of 12
        // shows it was loaded from that file.
        string path = Path.Combine(Application.streamingAssetsPath, "comm/openBook.png");
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        File.WriteAllBytes(path, new Texture2D(12, 8).EncodeToPNG());
        var list = PopupKit.Popup<CheckListPopup>("CheckListPopup");
        list.bg = World.Image(list.container, "Book");
        list.step1 = World.Image(list.container, "Step1");
        list.step2 = World.Image(list.container, "Step2");

        var shown = BasePopUp.Show<CheckListPopup>("CheckListPopup");
        PlayerLoop.Run(2);
        Assert.Equal(12, shown.bg.sprite.texture.width);
        // Once shown, the steps stay at scale zero while the container is at full scale.
        Assert.Equal(Vector3.zero, shown.step1.transform.localScale);
        Assert.Equal(Vector3.one, shown.container.localScale);
    }
}
