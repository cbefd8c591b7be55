/*
 * Tests the home page: its intro timeline, the Play button with and without an interstitial, the
 * reset, rate-us, privacy and back-key actions, and the present popup's timed prize. HomePage
 * builds the scene's objects under an inactive root, fills every HomePageManager field, then
 * activates the root so the manager starts with all of them set. Saved progress goes through
 * UnlockManager and PlayerPrefs, which GameTest empties before each test, so checks such as
 * unlocked level 4 or 1 depend only on what a test saves.
 */
using System.IO;
using System.Linq;
using Bone2D;
using GoogleMobileAds.Api;
using Spine.Unity;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class HomeTests : GameTest
{
    /// <summary>
    /// A RawImage side button with a UIEffect.
    /// </summary>
    static RawImage SideButton(Transform parent, string name)
    {
        var go = World.Child(parent, name, typeof(RawImage));
        go.AddComponent<UIEffect>();
        return go.GetComponent<RawImage>();
    }

    /// <summary>What the HomePage scene holds.</summary>
    static HomePageManager HomePage()
    {
        World.MainCamera();
        var canvas = World.Canvas();
        var go = new GameObject("HomePage");
        // Unity runs Awake and OnEnable only on activation for an inactive object, so the fields
        // assigned below are in place before the manager runs.
        go.SetActive(false);
        var home = go.AddComponent<HomePageManager>();
        home.btnPrivacy = SideButton(canvas.transform, "Privacy");
        home.btnRateUs = SideButton(canvas.transform, "RateUs");
        home.btnStore = SideButton(canvas.transform, "Store");
        home.btnReset = SideButton(canvas.transform, "Reset");
        home.btnMore = SideButton(canvas.transform, "More");
        home.btnPlay = World.Child(canvas.transform, "Play", typeof(RawImage), typeof(Button)).GetComponent<RawImage>();
        World.Child(home.btnPlay.transform, "Particle", typeof(ParticleSystem));
        home.logo = World.Child(canvas.transform, "Logo", typeof(RectTransform));
        // The logo starts hidden; the intro shows it later.
        home.logo.SetActive(false);
        home.skAnimation = new GameObject("Hero").AddComponent<SkeletonAnimation>();
        home.LogoSkAnimation = World.Child<SkeletonAnimation>(home.logo.transform, "LogoAnim");
        home.logoParticle = new GameObject("LogoParticle").AddComponent<ParticleSystem>();
        home.logoParticle2 = new GameObject("LogoParticle2").AddComponent<ParticleSystem>();
        home.androidPrivacyUrl = "https://example.org/privacy";
        go.SetActive(true);
        return home;
    }

    [Fact]
    public void HomeIntroPlaysThenBringsTheButtonsAndPlayInAndOnlyThenLetsPlayBeClicked()
    {
        HomePageManager home = null;
        // home is filled only when Loading.Create loads HomePage and the scene-loaded callback
        // runs.
        World.OnSceneLoaded("HomePage", () => home = HomePage());
        Loading.Create("HomePage");
        PlayerLoop.Run(0.3f);
        // While loading is on screen, the hero holds "starpage" at timeScale 0 and Play is scaled
        // to zero; once loading is gone, timeScale is 1.
        Assert.Equal(0, home.skAnimation.timeScale);
        Assert.Equal("starpage", home.skAnimation.state.GetCurrent(0).Animation);
        Assert.Equal(Vector3.zero, home.btnPlay.transform.localScale);

        Assert.True(PlayerLoop.RunUntil(() => Loading.current == null, 2));
        Assert.Equal(1, home.skAnimation.timeScale);
        var privacyStart = home.btnPrivacy.transform.position;
        // The intro's order: at 6.3 seconds the standby plays on track 1 and the logo is shown.
        // Over the next 4 seconds the side buttons move in, and Play becomes clickable only after
        // 2.2 more seconds, when the logo plays "star".
        PlayerLoop.Run(6.3f);
        Assert.Equal("starpagestandby", home.skAnimation.state.GetCurrent(1).Animation);
        Assert.True(home.logo.activeSelf);
        Assert.False(home.btnPlay.GetComponent<Button>().enabled);

        PlayerLoop.Run(4);
        Assert.NotEqual(privacyStart, home.btnPrivacy.transform.position);
        Assert.False(home.btnPlay.GetComponent<Button>().enabled);
        PlayerLoop.Run(2.2f);
        Assert.True(home.btnPlay.GetComponent<Button>().enabled);
        Assert.Equal("star", home.LogoSkAnimation.state.GetCurrent(1).Animation);
    }

    [Fact]
    public void PlayLoadsTheMapAndShowsAnInterstitialUnlessAdsWereRemoved()
    {
        MobileAds.fill = true;
        var logs = World.Logs();
        var home = HomePage();
        var ads = AdsManager.Instance;
        // Four seconds pass before Play is pressed.
        PlayerLoop.Run(4);

        // With ads removed by purchase, Play logs no interstitial opening; after the flag is
        // cleared, a second Play does log one. The map still loads within 3 seconds.
        PluginManager.Instance.IsAdRemovedByIAP = true;
        home.OnClickPlay();
        Assert.DoesNotContain("AdsManager--->Interstitial AdOpening", logs);
        PluginManager.Instance.IsAdRemovedByIAP = false;
        home.OnClickPlay();
        Assert.Contains("AdsManager--->Interstitial AdOpening", logs);
        Assert.True(home.btnPlay.GetComponentInChildren<ParticleSystem>().isPlaying);
        Assert.True(PlayerLoop.RunUntil(() => SceneManager.GetActiveScene().name == "MapPage", 3));
    }

    [Fact]
    public void ResetRateUsPrivacyAndTheBackKeyDoWhatTheyAsk()
    {
        var home = HomePage();
        Prefabs.Confirm("ConfirmPopUp");
        Prefabs.Confirm("ConfirmPopUp2");
        Prefabs.Confirm("ReteUsSecondPopUp");
        var rate = World.Prefab("RateUsPopUp", typeof(RectTransform), typeof(RateUsPopUp)).GetComponent<RateUsPopUp>();
        rate.container = World.Child<RectTransform>(rate.transform, "Container");
        var logs = World.Logs();
        PlayerLoop.Step();

        UnlockManager.instance.SetMapLevel(4);
        // NO keeps the unlocked level at 4; YES resets it to 1.
        home.OnClickReset();
        ConfirmPopUpController.instance.OnClickNO();
        PlayerLoop.Run(2);
        Assert.Equal(4, UnlockManager.instance.GetUnlockMapLevel());
        home.OnClickReset();
        ConfirmPopUpController.instance.OnClickYES();
        PlayerLoop.Run(2);
        Assert.Equal(1, UnlockManager.instance.GetUnlockMapLevel());

        // Rating marks the game rated and logs "[rate us]". The Why path closes the rate popup and
        // opens a confirm, and after its NO the level-complete count reads 0.
        home.OnClickRateus();
        PlayerLoop.Run(2);
        Object.FindObjectOfType<RateUsPopUp>().OnClickRateUs();
        Assert.True(UnlockManager.instance.GetRateused());
        Assert.Contains("[rate us]", logs);
        UnlockManager.instance.SaveLvCompleteCount();
        Object.FindObjectOfType<RateUsPopUp>().OnClickWhy();
        PlayerLoop.Run(2.5f);
        Assert.Null(Object.FindObjectOfType<RateUsPopUp>());
        ConfirmPopUpController.instance.OnClickNO();
        PlayerLoop.Run(2);
        Assert.Equal(0, UnlockManager.instance.GetLvCompleteCount());

        home.OnClickPrivacy();
        Assert.Contains("OpenURL: https://example.org/privacy", logs);

        // The first Escape opens the quit confirm; a second Escape opens no other, and YES asks
        // the player loop to quit.
        Input.PressKey(KeyCode.Escape);
        PlayerLoop.Step();
        var quit = ConfirmPopUpController.instance;
        Assert.Equal("Are you sure you want to quit this game?", quit.txtInfo.text);
        Input.PressKey(KeyCode.Escape);
        PlayerLoop.Step();
        Assert.Single(Object.FindObjectsOfType<ConfirmPopUpController>());
        quit.OnClickYES();
        PlayerLoop.Run(2);
        Assert.True(PlayerLoop.quitRequested);
    }

    /// <summary>
    /// Writes a 4x4 PNG under streaming assets; the present loads its reward image from there by
    /// img name, which is why the shown sprite is 4 wide.
    /// </summary>
    static void WritePng(string relativePath)
    {
        string path = Path.Combine(Application.streamingAssetsPath, relativePath);
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        File.WriteAllBytes(path, new Texture2D(4, 4).EncodeToPNG());
    }

    [Fact]
    public void PresentOpensItsBoxGrantsOneLockedPrizeForADayThenLoadsTheMap()
    {
        World.Canvas();
        WritePng("Reward/hat.png");
        WritePng("Reward/cape.png");
        var present = World.Prefab("PresentPopup", typeof(RectTransform), typeof(PresentPopupController)).GetComponent<PresentPopupController>();
        present.container = World.Child<RectTransform>(present.transform, "Container");
        present.animArmature = World.Child<Armature>(present.container, "Boxes");
        var box = World.Child(present.animArmature.transform, "Box", typeof(RectTransform), typeof(UITouchScale));
        World.Child(box.transform, "BoxArmature", typeof(Armature));
        present.rewardDisplay = World.Image(present.container, "Reward");
        present.chooseTitle = World.Child<RectTransform>(present.container, "Choose");
        present.getTitle = World.Child<RectTransform>(present.container, "Get");
        // Two prizes; gift_cape is already saved, so opening the popup unlocks gift_hat at once.
        present.datas = new[]
        {
            new PresentPopupController.Data { lv = "1", id = "gift_hat", img = "hat" },
            new PresentPopupController.Data { lv = "2", id = "gift_cape", img = "cape" },
        };
        UnlockManager.instance.SaveById("gift_cape");

        var popup = BasePopUp.Show<PresentPopupController>("PresentPopup");
        box = popup.animArmature.transform.Find("Box").gameObject;
        Assert.True(UnlockManager.instance.GetIDUnlockStatus("gift_hat"));
        // The box ignores taps during the opening: it is disabled at 1 second and enabled at 3.5
        // seconds.
        PlayerLoop.Run(1);
        Assert.False(box.GetComponent<UITouchScale>().enabled);
        PlayerLoop.Run(2.5f);
        Assert.True(box.GetComponent<UITouchScale>().enabled);
        Assert.Equal(4, popup.rewardDisplay.sprite.texture.width);

        // After the box opens, the reward is fully white and the "get" title at full scale. With
        // autoMap left on, the launch scene is active first and the map follows within 5 seconds.
        box.GetComponent<UITouchScale>().OnPointerClick(new UnityEngine.EventSystems.PointerEventData(null));
        PlayerLoop.Run(2f);
        Assert.Equal(Color.white, popup.rewardDisplay.color);
        Assert.Equal(Vector3.one, popup.getTitle.localScale);
        Assert.Equal("LaunchPage", SceneManager.GetActiveScene().name);
        Assert.True(PlayerLoop.RunUntil(() => SceneManager.GetActiveScene().name == "MapPage", 5));
        // The unlock is stored as DateTime ticks; dating it 24.5 hours back, more than a day,
        // makes gift_hat read as locked again.
        PlayerPrefs.SetString("gift_hat", System.DateTime.Now.AddHours(-24.5).Ticks.ToString());
        Assert.False(UnlockManager.instance.GetIDUnlockStatus("gift_hat"));

        World.Canvas();
        // With autoMap off, closing hands control to OnComplete instead, exactly once.
        present.autoMap = false;
        popup = BasePopUp.Show<PresentPopupController>("PresentPopup");
        int handoffs = 0;
        popup.OnComplete = () => handoffs++;
        PlayerLoop.Run(3.5f);
        popup.animArmature.transform.Find("Box").GetComponent<UITouchScale>().OnPointerClick(new UnityEngine.EventSystems.PointerEventData(null));
        PlayerLoop.Run(2f);
        popup.OnClickClose();
        PlayerLoop.Run(5f);
        Assert.Equal(1, handoffs);
    }
}
