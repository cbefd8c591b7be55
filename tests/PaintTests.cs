/*
 * Checks the drawing and washing tools: scribble and eraser tools painting into
 * RenderTexturePainter canvases, foam tools adding and washing off foam, and the screen-capture,
 * photo and menu popups. The helpers keep each GameObject inactive until its fields are set, then
 * activate it so the components start fully configured. Input is driven through UGUIDrag events
 * for uGUI tools and through World.Mouse for sprite tools. Progress is measured against
 * ScribbleCheckData lines of evenly spaced check points, and the assertions cover completion
 * callbacks, pixel colours, foam counts and tools returning home.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Bone2D;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class PaintTests : GameTest
{
    /// <summary>Drags a uGUI tool along a line of world points and lets it go.</summary>
    static void DragAlong(Component tool, Vector3 from, Vector3 to, int steps = 20)
    {
        var drag = tool.GetComponent<UGUIDrag>();
        World.BeginDrag(drag, World.Pointer(from));
        // Each step moves the pointer 1/steps of the way and runs one frame; 20 steps from x=-2 to
        // x=0 give points 0.1 apart.
        for (int i = 1; i <= steps; i++)
        {
            drag.OnDrag(World.Pointer(Vector3.Lerp(from, to, (float)i / steps)));
            PlayerLoop.Step();
        }
        drag.OnEndDrag(World.Pointer(to));
    }

    /// <summary>
    /// Builds check data of count points evenly spaced on y=0 from fromX to toX, with a square grid
    /// of gridPixels. Example: Line(-1.8f, 1.8f, 10) gives points 0.4 apart, at -1.8, -1.4, … up to
    /// 1.8.
    /// </summary>
    static ScribbleCheckData Line(float fromX, float toX, int count, float gridPixels = 30)
    {
        var data = ScriptableObject.CreateInstance<ScribbleCheckData>();
        for (int i = 0; i < count; i++) data.checkPoints.Add(new Vector2(fromX + (toX - fromX) * i / (count - 1), 0));
        data.gridSize = new Vector2(gridPixels, gridPixels);
        return data;
    }

    /// <summary>
    /// Creates a painter over a 400×100 sprite, which is 4×1 world units at Sprite.Create's default
    /// 100 pixels per unit, so it spans x -2 to 2 around position. It paints in red and its
    /// completion checker uses 10 points from -1.8 to 1.8.
    /// </summary>
    static RenderTexturePainter Canvas(string name, Vector3 position, RenderTexturePainter.PaintType type)
    {
        var go = new GameObject(name);
        go.SetActive(false);
        go.transform.position = position;
        go.AddComponent<SpriteRenderer>().sprite = Sprite.Create(new Texture2D(400, 100), new Rect(0, 0, 400, 100), new Vector2(0.5f, 0.5f));
        var painter = go.AddComponent<RenderTexturePainter>();
        painter.paintType = type;
        painter.penColor = Color.red;
        go.AddComponent<PaintCompleteChecker>().checkData = Line(-1.8f, 1.8f, 10);
        go.SetActive(true);
        return painter;
    }

    /// <summary>
    /// Adds Image, then UGUIDrag, then the tool, and assigns tool_default_Image while the object is
    /// still inactive, so the tool's start-up code already sees its image.
    /// </summary>
    static T UiTool<T>(Transform canvas, string name, Vector3 world) where T : BaseTool
    {
        var go = World.Child(canvas, name);
        go.SetActive(false);
        go.transform.position = world;
        go.AddComponent<Image>();
        go.AddComponent<UGUIDrag>();
        var tool = go.AddComponent<T>();
        tool.tool_default_Image = go.GetComponent<Image>();
        go.SetActive(true);
        return tool;
    }

    [Fact]
    public void ScribblePaintsAlongItsLineUntilTheRateThenGoesBackAndTheEraserRubsPaintOff()
    {
        World.MainCamera();
        var canvas = World.Canvas();
        var painter = Canvas("Line", Vector3.zero, RenderTexturePainter.PaintType.DrawLine);
        var pen = UiTool<ScribbleTool>(canvas.transform, "Pen", new Vector3(-2, 0, 0));
        pen.painter = painter;
        bool complete = false;
        pen.OnCheckComplete.AddListener(() => complete = true);
        PlayerLoop.Step();

        DragAlong(pen, new Vector3(-2, 0, 0), new Vector3(0, 0, 0));
        var checker = painter.GetComponent<PaintCompleteChecker>();
        // The drag from -2 to 0 passes the check points from -1.8 to -0.2, five of ten, so
        // progress is expected between 0.4 and 0.6.
        Assert.InRange(checker.Progress, 0.4f, 0.6f);
        Assert.False(complete);
        var line = painter.canvasTexture;
        // A quarter of the way across the canvas is x=-1, inside the painted half; three quarters
        // is x=1, still unpainted.
        Assert.Equal(Color.red, line.GetPixel(line.width / 4, line.height / 2));
        Assert.Equal(Color.clear, line.GetPixel(line.width * 3 / 4, line.height / 2));
        PlayerLoop.Run(0.5f);
        DragAlong(pen, new Vector3(-2, 0, 0), new Vector3(2, 0, 0));
        Assert.True(complete);
        PlayerLoop.Run(0.5f);
        // Unity's Vector3 == compares approximately, so the pen counts as back home even with tiny
        // float differences.
        Assert.True(new Vector3(-2, 0, 0) == pen.transform.position);

        // A 4×4 all-white source texture is given to an erase-type canvas lying 3 units below the
        // line canvas.
        var dirt = new Texture2D(4, 4);
        dirt.SetPixels(Enumerable.Repeat(Color.white, 16).ToArray());
        var dirty = Canvas("Dirt", new Vector3(0, -3, 0), RenderTexturePainter.PaintType.Erase);
        dirty.sourceTexture = dirt;
        var eraser = UiTool<EarserTool>(canvas.transform, "Eraser", new Vector3(-2, -3, 0));
        eraser.painterCanvas = new[] { dirty };
        PlayerLoop.Step();
        var rubbed = dirty.canvasTexture;
        Assert.Equal(Color.white, rubbed.GetPixel(rubbed.width / 2, rubbed.height / 2));
        DragAlong(eraser, new Vector3(-2, -3, 0), new Vector3(2, -3, 0));
        Assert.Equal(Color.clear, rubbed.GetPixel(rubbed.width / 2, rubbed.height / 2));
        // The centre row on the drag path is cleared, but a row near the top edge stays white, so
        // erasing is limited to a band around the path.
        Assert.Equal(Color.white, rubbed.GetPixel(rubbed.width / 2, rubbed.height - 2));
    }

    [Fact]
    public void SpriteScribblePaintsUntilEveryPainterIsCoveredThenGoesBack()
    {
        World.MainCamera();
        var painter = Canvas("Line", Vector3.zero, RenderTexturePainter.PaintType.DrawLine);
        var crayon = new GameObject("Crayon");
        crayon.SetActive(false);
        crayon.transform.position = new Vector3(-2, 0, -1);
        crayon.AddComponent<BoxCollider2D>().size = new Vector2(0.3f, 0.3f);
        crayon.AddComponent<SpriteRenderer>();
        crayon.AddComponent<SpriteDrag>();
        var scribble = crayon.AddComponent<SpriteScribbleTool>();
        scribble.painters = new[] { painter };
        bool complete = false;
        var progress = new List<float>();
        scribble.onComplete = () => complete = true;
        scribble.onProgress = p => progress.Add(p);
        crayon.SetActive(true);
        PlayerLoop.Step();

        World.Mouse(new Vector3(-2, 0, 0), true);
        for (int i = 1; i <= 20; i++) World.Mouse(new Vector3(-2 + 4f * i / 20, 0, 0));
        Assert.True(complete);
        // More than three progress reports must arrive, and the last must be higher than the
        // first.
        Assert.True(progress.Count > 3 && progress.Last() > progress.First());
        World.Mouse(new Vector3(2, 0, 0), false);
        PlayerLoop.Run(0.5f);
        Assert.True(new Vector3(-2, 0, -1) == crayon.transform.position);
    }

    /// <summary>
    /// Registers a Foam prefab asset with a SpriteRenderer for the foam tools to instantiate.
    /// </summary>
    static Transform FoamPrefab()
    {
        var foam = GameObject.CreateAsset("Foam");
        foam.AddComponent<SpriteRenderer>();
        return foam.transform;
    }

    [Fact]
    public void FoamIsAddedUnderTheDragUpToItsRateAndWashedOffUntilNoneIsLeft()
    {
        World.MainCamera();
        var canvas = World.Canvas();
        var container = new GameObject("Foams").transform;
        var soap = UiTool<FoamTool>(canvas.transform, "Soap", new Vector3(-2.5f, 0, 0));
        soap.checkData = Line(-2, 2, 9);
        soap.foamPrefab = FoamPrefab();
        soap.foamAddContainer = container;
        soap.addFoamCompleteRate = 0.8f;
        bool added = false;
        soap.onAddComplete.AddListener(() => added = true);
        var shower = UiTool<FoamCleanTool>(canvas.transform, "Shower", new Vector3(-2.5f, 0, 0));
        shower.foamTools = new[] { soap };
        shower.GetComponent<UGUIDrag>().triggerRadius = 0.6f;
        bool clean = false;
        shower.onCleanComplete.AddListener(() => clean = true);
        var progress = new List<float>();
        Messenger.AddListener<string, float>(ProgressIndicator.EVENT_SET_PROGRESS, (key, value) => progress.Add(value));
        PlayerLoop.Step();

        DragAlong(soap, new Vector3(-2.5f, 0, 0), new Vector3(0, 0, 0));
        // The drag to x=0 reaches the points -2, -1.5, -1, -0.5 and 0, giving 5 foams, below 0.8 ×
        // 9 = 7.2, so onAddComplete has not fired.
        Assert.Equal(5, soap.foamCount);
        Assert.Equal(5, container.childCount);
        Assert.False(added);
        // The used sprite is set only now, so the assertion after the full drag shows the icon
        // switching to it.
        soap.tool_used_sprite = Sprite.Create(new Texture2D(2, 2), new Rect(0, 0, 2, 2), Vector2.zero);
        DragAlong(soap, new Vector3(-2.5f, 0, 0), new Vector3(2.5f, 0, 0));
        Assert.True(added);
        Assert.Equal(9, soap.foamCount);
        // Progress values collected from the Messenger event reach 1 once all 9 foams are added.
        Assert.True(progress.Max() >= 1);
        Assert.Same(soap.tool_used_sprite, soap.tool_default_Image.sprite);

        // The shower taken up while the soap is still on its way home puts the soap down, at home.
        World.BeginDrag(shower.GetComponent<UGUIDrag>(), World.Pointer(new Vector3(-2.5f, 0, 0)));
        // Taking up the shower puts the soap's icon back to its original empty sprite and the soap
        // back at its start.
        Assert.Null(soap.tool_default_Image.sprite);
        Assert.Equal(new Vector3(-2.5f, 0, 0), soap.transform.position);
        shower.GetComponent<UGUIDrag>().OnEndDrag(World.Pointer(new Vector3(-2.5f, 0, 0)));
        // RefreshTotalFoamCount runs before washing so the shower measures its progress against
        // the 9 foams now present.
        shower.RefreshTotalFoamCount();
        progress.Clear();
        DragAlong(shower, new Vector3(-2.5f, 0, 0), new Vector3(0, 0, 0));
        Assert.False(clean);
        // After washing half the line, some foam is left, so reported progress is expected between
        // 0.3 and 0.8 and onCleanComplete has not fired.
        Assert.InRange(progress.Last(), 0.3f, 0.8f);
        DragAlong(shower, new Vector3(-2.5f, 0, 0), new Vector3(2.5f, 0, 0));
        Assert.True(clean);
        Assert.Equal(0, soap.foamCount);
        PlayerLoop.Run(0.5f);
        // The foam objects are gone from the container half a second after the count reaches zero.
        Assert.Equal(0, container.childCount);
    }

    [Fact]
    public void FoamRemovesAtFullRateEveryTimeAndAGroupToolIsResetAsTheCurrentTool()
    {
        World.MainCamera();
        var canvas = World.Canvas();
        var container = new GameObject("Foams").transform;
        var soap = UiTool<FoamTool>(canvas.transform, "Soap", new Vector3(-5, 0, 0));
        soap.checkData = Line(-4, 4, 300, 200);
        soap.foamPrefab = FoamPrefab();
        soap.foamAddContainer = container;
        soap.addFoamCompleteRate = 2;
        PlayerLoop.Step();
        foreach (var x in new[] { -3f, -1f, 1f, 3f }) soap.AddFoam(new Vector3(x, 0, 0));
        Assert.Equal(300, soap.foamCount);
        // Seeding Unity's Random makes any random choices in RemoveFoam repeat from run to run.
        Random.InitState(7);
        soap.RemoveFoam(Vector3.zero, 10);
        Assert.Equal(0, soap.foamCount);

        var idle = Sprite.Create(new Texture2D(2, 2), new Rect(0, 0, 2, 2), Vector2.zero);
        var busy = Sprite.Create(new Texture2D(2, 2), new Rect(0, 0, 2, 2), Vector2.zero);
        var bubbles = World.Child(canvas.transform, "Bubbles", typeof(UGUIDrag));
        bubbles.SetActive(false);
        var group = bubbles.AddComponent<FoamGroupTool>();
        group.checkData = Line(-1, 1, 3);
        group.foamPrefab = FoamPrefab();
        group.foamAddContainer = new GameObject("GroupFoams").transform;
        group.tool_default_Image = World.Image(bubbles.transform, "Icon");
        group.tool_default_Image.sprite = idle;
        group.tool_used_sprite = busy;
        bubbles.SetActive(true);
        PlayerLoop.Step();
        // Two drag steps are enough to take up the group tool.
        DragAlong(group, Vector3.zero, Vector3.right, 2);
        Assert.Same(group, BaseTool.currentTool);
        Assert.Same(busy, group.tool_default_Image.sprite);
        FoamGroupTool.DisableCurrentFoamTool();
        Assert.Null(BaseTool.currentTool);
        Assert.Same(idle, group.tool_default_Image.sprite);
    }

    [Fact]
    public void SpriteFoamIsAddedAndWashedOffWithTheirSpriteDrags()
    {
        World.MainCamera();
        var container = new GameObject("Foams").transform;
        GameObject Tool(string name, float y)
        {
            var go = new GameObject(name);
            go.SetActive(false);
            go.transform.position = new Vector3(-2.5f, y, -1);
            go.AddComponent<BoxCollider2D>().size = new Vector2(0.3f, 0.3f);
            go.AddComponent<SpriteRenderer>();
            go.AddComponent<SpriteDrag>();
            return go;
        }
        var sponge = Tool("Sponge", 0);
        var foam = sponge.AddComponent<SpriteFoamTool>();
        foam.checkData = Line(-2, 2, 5);
        foam.foamPrefab = FoamPrefab();
        foam.foamAddContainer = container;
        foam.addFoamCompleteRate = 1;
        bool foamed = false;
        foam.onComplete = () => foamed = true;
        var hose = Tool("Hose", -1);
        var clean = hose.AddComponent<SpriteFoamCleanTool>();
        clean.foamTool = foam;
        bool washed = false;
        clean.onComplete = () => washed = true;
        sponge.SetActive(true);
        hose.SetActive(true);
        PlayerLoop.Step();

        World.Mouse(new Vector3(-2.5f, 0, 0), true);
        for (int i = 1; i <= 10; i++) World.Mouse(new Vector3(-2.5f + 5f * i / 10, 0, 0));
        World.Mouse(new Vector3(2.5f, 0, 0), false);
        PlayerLoop.Run(0.5f);
        Assert.True(foamed);
        Assert.False(foam.IsCleanOver());

        // The press at y=-1 picks up the hose, not the sponge, and the moves then take it along
        // the foamed line at y=0.
        World.Mouse(new Vector3(-2.5f, -1, 0), true);
        for (int i = 1; i <= 10; i++) World.Mouse(new Vector3(-2.5f + 5f * i / 10, 0, 0));
        World.Mouse(new Vector3(2.5f, 0, 0), false);
        PlayerLoop.Run(0.5f);
        Assert.True(foam.IsCleanOver());
        Assert.True(washed);
        Assert.Null(hose.GetComponent<Collider2D>());
    }

    [Fact]
    public void PhotoCapturesFlashesShowsAndSavesToTheAlbumThenShares()
    {
        Screen.width = 160;
        Screen.height = 90;
        World.MainCamera();
        var logs = World.Logs();
        var canvas = World.Canvas();
        var go = World.Child(canvas.transform, "Photo", typeof(RectTransform));
        go.SetActive(false);
        var photo = go.AddComponent<PhotoPopUp>();
        photo.mask = World.Image(go.transform, "Mask");
        photo.container = World.Child(go.transform, "Container").transform;
        photo.pic = World.Child(photo.container, "Pic", typeof(RawImage), typeof(AspectRatioFitter)).GetComponent<RawImage>();
        photo.photoIn = World.Child<RectTransform>(photo.container, "Frame");
        photo.logoPrefab = GameObject.CreateAsset("Logo");
        var heard = World.Events(Director.EVENT_PAUSE, Director.EVENT_RESUME);
        go.SetActive(true);
        PlayerLoop.Run(0.1f);
        Assert.NotNull(GameObject.Find("__temp"));
        PlayerLoop.Run(1);

        Assert.Equal(160, photo.pic.texture.width);
        // The AspectRatioFitter follows the screen's shape, 160/90, checked to three decimals.
        Assert.Equal(160f / 90f, photo.pic.GetComponent<AspectRatioFitter>().aspectRatio, 3);
        Assert.True(GameObject.Find("__temp") == null);
        var shot = Path.Combine(Application.persistentDataPath, "screenshot.jpg");
        var decoded = new Texture2D(2, 2);
        Assert.True(decoded.LoadImage(File.ReadAllBytes(shot)));
        Assert.Equal(90, decoded.height);

        var album = Path.Combine(Application.persistentDataPath, "Face Paint Party2");
        // The album folder is deleted first so exactly one saved file can be expected.
        if (Directory.Exists(album)) Directory.Delete(album, true);
        photo.OnClickDown();
        Assert.Single(Directory.GetFiles(album));
        photo.OnClickFB();
        photo.OnClickEmail();
        Assert.Contains("[share] Facebook: " + shot, logs);
        Assert.Contains("[share] Email: " + shot, logs);
        photo.OnClickClose();
        PlayerLoop.Run(1);
        Assert.True(photo == null);
        Assert.Equal(new[] { Director.EVENT_PAUSE, Director.EVENT_RESUME }, heard);
    }

    [Fact]
    public void CaptureRectHandsItsShotToThePainterAndMeasuresTransparency()
    {
        Screen.width = 200;
        Screen.height = 100;
        var camera = World.MainCamera();
        var capture = new GameObject("Capture").AddComponent<ScreenCaptureRect>();
        capture.renderCamera = camera;
        var painter = Canvas("Photo", new Vector3(0, 3, 0), RenderTexturePainter.PaintType.DrawTexture);
        capture.outPutPainter = painter;
        var framed = Canvas("Frame", new Vector3(0, -3, 0), RenderTexturePainter.PaintType.DrawTexture);
        capture.outPutPainters = new[] { framed };
        var shown = new GameObject("Shown").AddComponent<SpriteRenderer>();
        capture.outPutSprites = new[] { shown };
        PlayerLoop.Step();
        capture.AddCaptureTarget(new GameObject("Face").transform);

        var tex = capture.Capture();
        Assert.Equal(50, tex.width);
        Assert.Same(tex, painter.sourceTexture);
        Assert.Equal(Native2dScreenUtil.GetScreenWidth() * 100 / Screen.width, painter.transform.localScale.x, 3);
        // With one empty target, the transparency check for "face" reports fully transparent, 1.
        Assert.Equal(1f, capture.CaculateTransparentPercent("face"));
        // By this point the texture first returned has been destroyed, and the painter, framed
        // painter and sprite all share one texture.
        Assert.True(tex == null);
        Assert.Same(painter.sourceTexture, framed.sourceTexture);
        Assert.Same(painter.sourceTexture, shown.sprite.texture);
        Assert.Equal(Native2dScreenUtil.GetScreenWidth() * 100 / Screen.width, shown.transform.localScale.x, 3);
        capture.ClearTransparentPercent("face");
        // Clearing "face" does not change the result of the next check while the target is still
        // registered.
        Assert.Equal(1f, capture.CaculateTransparentPercent("face"));

        var zone = new GameObject("Zone");
        World.Child(zone.transform, "BottomLeft").transform.position = new Vector3(-2, -1, 0);
        World.Child(zone.transform, "TopRight").transform.position = new Vector3(2, 1, 0);
        capture.m_camereZone = zone;
        tex = capture.Capture();
        Assert.Equal(new Vector2(40, 20), new Vector2(tex.width, tex.height));

        capture.ClearAllCaptureTarget();
        Assert.Null(capture.Capture());
        Assert.Equal(0f, capture.CaculateTransparentPercent("face"));
    }

    [Fact]
    public void MenuShowsItsBackgroundAndMusicThenTheCameraSavesAndSharesAndCloseResumes()
    {
        Screen.width = 200;
        Screen.height = 100;
        var camera = World.MainCamera();
        World.Canvas();
        var logs = World.Logs();
        var background = Sprite.Create(new Texture2D(2, 2), new Rect(0, 0, 2, 2), Vector2.zero);
        Resources.Add("Menu/bg", background);
        World.Sound("Menu/music", 5);
        var menu = World.Prefab("MenuPopup", typeof(RectTransform), typeof(MenuPopup)).GetComponent<MenuPopup>();
        menu.container = World.Child<RectTransform>(menu.transform, "Container");
        menu.mask = World.Image(menu.transform, "Mask");
        menu.bg = World.Child(menu.container, "BG", typeof(SpriteRenderer));
        menu.screenCaptureRect = World.Child<ScreenCaptureRect>(menu.transform, "Capture");
        menu.screenCaptureRect.renderCamera = camera;
        var heard = World.Events(Director.EVENT_RESUME);

        var shown = MenuPopup.ShowMenu("Menu/bg");
        // The sound is set right after ShowMenu returns, before any frame runs, and the menu still
        // plays it.
        shown.sound = "Menu/music";
        PlayerLoop.Run(2);
        Assert.Same(background, shown.bg.GetComponent<SpriteRenderer>().sprite);
        Assert.True(World.Playing("Menu/music"));

        var album = Path.Combine(Application.persistentDataPath, "Ice Lolly Shop");
        if (Directory.Exists(album)) Directory.Delete(album, true);
        shown.OnClickDown();
        PlayerLoop.Run(0.5f);
        Assert.Single(Directory.GetFiles(album));
        Assert.Contains("=====> OnPermissionAction", logs);
        shown.OnClickTwitter();
        // Backslashes are turned into slashes on both sides so the path comparison holds on
        // Windows as well.
        Assert.Contains("[share] Twitter: " + Path.Combine(Application.persistentDataPath, "screenshot.jpg").Replace('\\', '/'), logs.Select(l => l.Replace('\\', '/')));

        shown.OnClickClose();
        PlayerLoop.Run(1);
        Assert.True(shown == null);
        Assert.False(World.Playing("Menu/music"));
        Assert.Single(heard);
    }
}
