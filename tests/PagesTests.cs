/*
 * Checks page, popup, story and HUD behaviour by building scene objects through the World helpers
 * and advancing frames with PlayerLoop.Run, Step or RunUntil. The assertions read shared static
 * state: BasePageManager's loaded-asset dictionaries, AudioManager's AudioSource, the active scene
 * name and the Director pause/resume events collected by World.Events. Popup and dialog tests
 * register named prefab objects with World.Prefab and wire their fields before calling the static
 * Show or Create factories that take those names. Image files are written into StreamingAssets
 * during the test, so loaders read real PNG bytes whose sizes can be checked afterwards.
 */
using System;
using System.IO;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class PagesTests : GameTest
{
    /// <summary>
    /// Encodes a blank texture of the given size as PNG under StreamingAssets and creates any
    /// missing folders first, so a later load can be checked by the width or height it comes back
    /// with.
    /// </summary>
    static void WritePng(string relativePath, int width, int height)
    {
        string path = Path.Combine(Application.streamingAssetsPath, relativePath);
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        File.WriteAllBytes(path, new Texture2D(width, height).EncodeToPNG());
    }

    /// <summary>
    /// Preloading must put a Resources asset into loadedSprite as the very same object, and a
    /// StreamingAssets PNG into loadedTexture2D as a freshly decoded texture. The page's music must
    /// be playing, and leaving the scene must empty both dictionaries.
    /// </summary>
    [Fact]
    public void PagePreloadsItsAssetsPlaysItsMusicAndFreesThemWhenLeft()
    {
        var sprite = Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), new Vector2(0.5f, 0.5f));
        Resources.Add("Page/icon", sprite);
        WritePng("page/bg.png", 8, 6);
        var music = World.Sound("BGM/page", 30);
        var logs = World.Logs();

        // The page component is added only after the Resources entry, the PNG file and the sound
        // exist, so its loading within the half second run below finds all of them.
        var page = new GameObject("Page").AddComponent<GamePageManager>();
        page.bgMusic = music;
        page.preLoadTextures = new[]
        {
            new BasePageManager.Asset { path = "Page/icon", folder = BasePageManager.AssetPath.Resources, type = BasePageManager.AssetType.Sprite },
            new BasePageManager.Asset { path = "page/bg.png", folder = BasePageManager.AssetPath.StreamingAssets, type = BasePageManager.AssetType.Texture2D },
            new BasePageManager.Asset { path = "Page/sheet", folder = BasePageManager.AssetPath.Resources, type = BasePageManager.AssetType.Sprites, cache = true },
        };
        PlayerLoop.Run(0.5f);

        Assert.Same(sprite, BasePageManager.loadedSprite["Page/icon"]);
        // A file-loaded texture is a new object, so it is identified by its size (8 wide) rather
        // than by reference.
        var bg = BasePageManager.loadedTexture2D["page/bg.png"];
        Assert.Equal(8, bg.width);
        var source = AudioManager.Instance.GetComponent<AudioSource>();
        Assert.Same(music, source.clip);
        Assert.True(source.isPlaying);

        SceneManager.LoadScene("MapPage");
        // One frame after loading MapPage is enough for the page's cleanup to run.
        PlayerLoop.Step();
        Assert.Empty(BasePageManager.loadedSprite);
        Assert.Empty(BasePageManager.loadedTexture2D);
        // Unity's overloaded == reports a destroyed object as null: the texture decoded from the
        // file is destroyed, while the sprite handed in from Resources stays alive.
        Assert.True(bg == null);
        Assert.False(sprite == null);
        Assert.DoesNotContain(logs, l => l.StartsWith("Destroying assets"));
    }

    /// <summary>
    /// Runs a loader coroutine to its end by calling MoveNext until it returns false, without
    /// running any frames; whatever it yields is ignored.
    /// </summary>
    static void Finish(System.Collections.IEnumerator load)
    {
        while (load.MoveNext()) { }
    }

    [Fact]
    public void SpriteLoaderFreesTheSpriteItReplacesAndKeepsItWhenTheFileIsMissing()
    {
        WritePng("loader/a.png", 4, 4);
        var renderer = new GameObject("Picture").AddComponent<SpriteRenderer>();
        var image = World.Image(World.Canvas().transform, "Picture");

        Finish(SpriteLoader.LoadTexture(SpriteLoader.ResourceType.StreamingAssets, "loader/a.png", renderer.gameObject));
        var first = renderer.sprite;
        Assert.Equal(4, first.texture.width);
        Finish(SpriteLoader.LoadTexture(SpriteLoader.ResourceType.StreamingAssets, "loader/a.png", renderer.gameObject));
        // The second load of the same file has replaced and destroyed the first sprite.
        Assert.True(first == null);
        var second = renderer.sprite;
        Finish(SpriteLoader.LoadTexture(SpriteLoader.ResourceType.StreamingAssets, "loader/none.png", renderer.gameObject));
        Assert.Same(second, renderer.sprite);

        // The same rules hold when the target is a UI Image instead of a SpriteRenderer's
        // GameObject.
        Finish(SpriteLoader.LoadTexture(SpriteLoader.ResourceType.StreamingAssets, "loader/a.png", image));
        var shown = image.sprite;
        Finish(SpriteLoader.LoadTexture(SpriteLoader.ResourceType.StreamingAssets, "loader/none.png", image));
        Assert.Same(shown, image.sprite);
        Assert.Equal(4, shown.texture.width);
    }

    /// <summary>
    /// Registers the RateUsPopUp prefab with its container and mask, and returns it so the caller
    /// can set more fields before BasePopUp.Show instantiates it.
    /// </summary>
    static RateUsPopUp RateUsPrefab()
    {
        var popup = World.Prefab("RateUsPopUp", typeof(RectTransform), typeof(RateUsPopUp)).GetComponent<RateUsPopUp>();
        popup.container = World.Child<RectTransform>(popup.transform, "Container");
        popup.mask = World.Image(popup.transform, "Mask");
        return popup;
    }

    [Fact]
    public void PopupPausesAnimatesInShowsThenClosesResumesAndIsDestroyed()
    {
        World.Canvas();
        var art = new Texture2D(2, 2);
        Resources.Add("Popup/art", art);
        // A preloaded Resources texture is added here so the end of the test can check that
        // closing the popup does not destroy it.
        RateUsPrefab().preLoadTextures = new[] { new BasePageManager.Asset { path = "Popup/art", folder = BasePageManager.AssetPath.Resources, type = BasePageManager.AssetType.Texture2D } };
        var heard = World.Events(Director.EVENT_PAUSE, Director.EVENT_RESUME);

        var popup = BasePopUp.Show<RateUsPopUp>("RateUsPopUp");
        bool shown = false, closed = false;
        popup.onShowEvent.AddListener(() => shown = true);
        popup.onCloseEvent.AddListener(() => closed = true);
        PlayerLoop.Run(0.3f);
        // At 0.3 s only the pause event has been heard and the container is still at zero scale,
        // so the scale-in starts after that point.
        Assert.Equal(new[] { Director.EVENT_PAUSE }, heard);
        Assert.Equal(Vector3.zero, popup.container.localScale);

        PlayerLoop.Run(2.5f);
        Assert.True(shown);
        Assert.Equal(Vector3.one, popup.container.localScale);
        // The mask alpha is compared to three decimal places, allowing for float error from the
        // tween.
        Assert.Equal(0.5f, popup.mask.color.a, 3);

        popup.Close();
        PlayerLoop.Run(2.5f);
        Assert.True(closed);
        Assert.Equal(new[] { Director.EVENT_PAUSE, Director.EVENT_RESUME }, heard);
        Assert.True(popup == null);
        Assert.False(art == null);
    }

    /// <summary>
    /// Registers a dialog prefab with Mask, Container and Info children. The public mask, container
    /// and txtInfo fields are set by reflection so one helper serves all three controller types;
    /// GetField returns null for a type without such a public field, and SetValue would then throw.
    /// </summary>
    static T DialogPrefab<T>(string path) where T : MonoBehaviour
    {
        var root = World.Prefab(path, typeof(RectTransform));
        var mask = World.Image(root.transform, "Mask");
        var container = World.Child<RectTransform>(root.transform, "Container");
        var text = World.Text(container, "Info");
        var dialog = root.AddComponent<T>();
        typeof(T).GetField("mask").SetValue(dialog, mask);
        typeof(T).GetField("container").SetValue(dialog, container);
        typeof(T).GetField("txtInfo").SetValue(dialog, text);
        return dialog;
    }

    [Fact]
    public void DialogsHandTheAnswerToTheCallback()
    {
        World.Canvas();
        DialogPrefab<ConfirmPopUpController>("ConfirmPopUp");
        DialogPrefab<ConfirmPopUpController>("ConfirmPopUp2");
        DialogPrefab<AlertPopUpController>("AlertPopUp");
        DialogPrefab<CongratulationPopUpController>("CongratulationPopUp");
        var answers = new System.Collections.Generic.List<string>();

        var confirm = ConfirmPopUpController.CreateAlert();
        confirm.Show("Reset all progress?", yes => answers.Add("confirm " + yes));
        Assert.Equal("Reset all progress?", confirm.txtInfo.text);
        PlayerLoop.Run(1.5f);
        // Only "confirm True" appears in the final list, so the No click that follows an answer
        // adds nothing.
        confirm.OnClickYES();
        confirm.OnClickNO();
        PlayerLoop.Run(2);
        Assert.True(confirm == null);

        var confirm2 = ConfirmPopUpController.CreateAlert2();
        // These clicks come straight after Show, with no frames run for the show animation, and
        // their answers must still arrive.
        confirm2.Show(string.Empty, yes => answers.Add("confirm2 " + yes));
        confirm2.OnClickNO();
        var alert = AlertPopUpController.Create();
        alert.Show("Alert", yes => answers.Add("alert " + yes));
        alert.OnClickYES();
        var congratulation = CongratulationPopUpController.Create();
        congratulation.Show("Well done", yes => answers.Add("congratulation " + yes));
        congratulation.OnClickScreen();
        PlayerLoop.Run(2);

        Assert.Equal(new[] { "confirm True", "confirm2 False", "alert True", "congratulation True" }, answers);
    }

    /// <summary>
    /// Builds a SummaryDisplayUI view with named children under Summary. Its two captions are the
    /// ones the story test waits for, and its soundPath and typeSoundPath point at the Story clips
    /// registered by the tests.
    /// </summary>
    static SummaryDisplayUI Summary(Transform parent)
    {
        var root = World.Child(parent, "Summary", typeof(RectTransform));
        World.Child(root.transform, "Mask", typeof(RectTransform));
        var bg = World.Image(root.transform, "BG");
        World.Text(bg.transform, "Text");
        World.Image(bg.transform, "TextBG");
        var display = World.Child(World.Child(bg.transform, "DisplayMask", typeof(RectTransform)).transform, "Display", typeof(RectTransform));
        World.Child(display.transform, "Picture", typeof(RectTransform));
        World.Image(root.transform, "FrontBG");
        World.Child(root.transform, "SkipNextBtn", typeof(Image), typeof(UITouchScale));
        var summary = root.AddComponent<SummaryDisplayUI>();
        summary.soundPath = "Story/";
        summary.typeSoundPath = "Story/type";
        summary.displayStrings.Add("Once upon a time");
        summary.displayStrings.Add("The end");
        return summary;
    }

    /// <summary>
    /// Builds a StoryPageManager with its UI controller, skip button and a hidden summary view. The
    /// GameObject stays inactive while components and references are attached, so the page's Awake
    /// and OnEnable run only after all fields are set.
    /// </summary>
    static StoryPageManager StoryPage()
    {
        var canvas = World.Canvas();
        var ui = World.Child(canvas.transform, "UI", typeof(RectTransform));
        World.Image(ui.transform, "HandUITip");
        World.Child(ui.transform, "HandClickTip", typeof(RectTransform));
        World.Child(World.Child(ui.transform, "Right_Top_Anchor", typeof(RectTransform)).transform, "btnSkip", typeof(RectTransform));
        var summary = Summary(canvas.transform);
        summary.gameObject.SetActive(false);

        var go = new GameObject("StoryPage");
        go.SetActive(false);
        var page = go.AddComponent<StoryPageManager>();
        page.btnSkip = World.Image(canvas.transform, "btnSkip");
        page.uiController = ui.AddComponent<StoryUIController>();
        page.prevSmDisplay = summary;
        go.SetActive(true);
        return page;
    }

    [Fact]
    public void StoryPagePlaysTheSummaryCaptionsAndVoicesThenLoadsTheMap()
    {
        World.Sound("Story/1", 1);
        World.Sound("Story/2", 1);
        World.Sound("Story/type", 0.2f);
        StoryPageManager page = null;
        World.OnSceneLoaded("StoryPage", () => page = StoryPage());
        Loading.Create("StoryPage");

        Assert.True(PlayerLoop.RunUntil(() => World.Playing("Story/1"), 10));
        Assert.True(PlayerLoop.RunUntil(() => page.prevSmDisplay._nextText.text == "Once upon a time", 2));
        Assert.Equal(Color.white, page.prevSmDisplay._BGImage.color);
        Assert.True(PlayerLoop.RunUntil(() => page.prevSmDisplay._nextText.text == "The end", 5));
        Assert.True(PlayerLoop.RunUntil(() => SceneManager.GetActiveScene().name == "MapPage", 5));
    }

    [Fact]
    public void SkippingTheSummaryStopsItsCoroutinesAndGoesToTheMapAtOnce()
    {
        World.Sound("Story/1", 1);
        var canvas = World.Canvas();
        var summary = Summary(canvas.transform);
        bool skipped = false;
        summary.OnSkiped += () => skipped = true;
        summary.Show();
        PlayerLoop.Run(1f);

        summary.Skip();
        PlayerLoop.Run(5f);
        Assert.True(skipped);
        Assert.Equal(Vector3.zero, summary._btnSkip.rectTransform.localScale);
        Assert.Equal(string.Empty, summary._nextText.text);

        var page = StoryPage();
        PlayerLoop.Step();
        page.prevSmDisplay.OnSkiped += () => { };
        // No Loading screen is used here, so the message it would send is sent by hand before
        // skipping.
        page.SendMessage("OnLoadingRemoved");
        page.prevSmDisplay.Skip();
        Assert.True(PlayerLoop.RunUntil(() => SceneManager.GetActiveScene().name == "MapPage", 1));
    }

    [Fact]
    public void StoryBoardShowsItsPictureWithNarrationAndClosesWhenItEnds()
    {
        World.Canvas();
        WritePng("story/board.png", 16, 9);
        WritePng("story/text.png", 4, 2);
        var narration = World.Sound("Story/board", 3);
        var proto = World.Prefab("StoryBoardPopup", typeof(RectTransform), typeof(StoryBoardPopup)).GetComponent<StoryBoardPopup>();
        proto.container = World.Child<RectTransform>(proto.transform, "Container");
        proto.bg = World.Child<RawImage>(proto.container, "BG");
        proto.txtInfo = World.Child<RawImage>(proto.container, "Text");

        var board = StoryBoardPopup.ShowStoyBoard("story/board.png", "story/text.png", "Story/board", 3);
        PlayerLoop.Run(2.5f);
        Assert.Equal(16, board.bg.texture.width);
        Assert.Equal(4, board.txtInfo.texture.width);
        Assert.True(World.Playing("Story/board"));

        PlayerLoop.Run(4.5f);
        Assert.True(board == null);
        Assert.False(World.Playing("Story/board"));
    }

    [Fact]
    public void HudButtonsGoHomeAskBeforeTheMapAndOpenTheStore()
    {
        World.Canvas();
        DialogPrefab<ConfirmPopUpController>("ConfirmPopUp");
        var store = World.Prefab("IapPopUp", typeof(RectTransform), typeof(IapPopUp)).GetComponent<IapPopUp>();
        store.container = World.Child<RectTransform>(store.transform, "Container");
        var hud = new GameObject("HUD").AddComponent<CommUIButtonController>();

        hud.OnClickStore();
        Assert.NotNull(IapPopUp.Instance);

        hud.OnClickMapButton();
        PlayerLoop.Run(1);
        Assert.Equal("LaunchPage", SceneManager.GetActiveScene().name);
        ConfirmPopUpController.instance.OnClickYES();
        Assert.True(PlayerLoop.RunUntil(() => SceneManager.GetActiveScene().name == "MapPage", 3));

        // A fresh canvas and HUD are made after the scene change to MapPage.
        World.Canvas();
        hud = new GameObject("HUD").AddComponent<CommUIButtonController>();
        hud.OnClickHomeButton();
        Assert.True(PlayerLoop.RunUntil(() => SceneManager.GetActiveScene().name == "HomePage", 3));
    }

    [Fact]
    public void BlockLayerBlocksTheScreenUntilRemovedAfterItsDelay()
    {
        World.Canvas();
        Input.mousePosition = new Vector3(100, 100, 0);
        Assert.False(InputUtil.CheckMouseOnUI());

        BlockLayer.Show();
        PlayerLoop.Step();
        Assert.True(InputUtil.CheckMouseOnUI());
        Assert.Equal(Color.clear, UnityEngine.Object.FindObjectOfType<BlockLayer>().GetComponent<Image>().color);

        BlockLayer.Remove(0.5f);
        // At 0.3 s into the 0.5 s delay the screen is still blocked; by 0.6 s it is free.
        PlayerLoop.Run(0.3f);
        Assert.True(InputUtil.CheckMouseOnUI());
        PlayerLoop.Run(0.3f);
        Assert.False(InputUtil.CheckMouseOnUI());
    }
}
