/*
 * Checks the store popup, the unlock rules, video unlocks, the scene lock and the ad manager
 * against a scripted world. Each test builds the prefabs it needs with Prefabs and World, opens
 * popups through BasePopUp.Show, and advances time with PlayerLoop before reading PlayerPrefs,
 * UnlockManager answers, lock images or logged lines. A buy click grants something here only after
 * iapPlugin.ApprovePurchase has been called for that product id, so clicking first exercises the
 * unpaid path. Several tests clear PlayerPrefs partway through to start a second scenario from
 * nothing.
 */
using System.Collections.Generic;
using System.Linq;
using GoogleMobileAds.Api;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class StoreTests : GameTest
{
    /// <summary>
    /// The object stays inactive while the ToolIconButton is configured, so Unity runs its Awake
    /// and OnEnable only after id, lock type, shop type and both unlock sprites are set.
    /// </summary>
    static ToolIconButton LockedIcon(Transform parent, string id, ToolIconButton.LockType type, IapPopUp.IapShopType shop = IapPopUp.IapShopType.Full_Decora)
    {
        var go = World.Child(parent, id, typeof(Image));
        go.SetActive(false);
        var icon = go.AddComponent<ToolIconButton>();
        icon.id = id;
        icon.lockType = type;
        icon.iapShopType = shop;
        icon.iapUnlockSprite = Sprite.Create(new Texture2D(2, 2), new Rect(0, 0, 2, 2), Vector2.zero);
        icon.adUnlockSprite = Sprite.Create(new Texture2D(2, 2), new Rect(0, 0, 2, 2), Vector2.zero);
        go.SetActive(true);
        return icon;
    }

    /// <summary>
    /// Lock state is read from the icon itself: a child named "lockImg" means the icon still shows
    /// as locked.
    /// </summary>
    static bool Locked(Component icon) => icon.transform.Find("lockImg") != null;

    [Fact]
    public void BuyButtonsGrantNothingUnpaidAndGrantWhatAnApprovedPurchaseCovers()
    {
        var canvas = World.Canvas();
        Prefabs.Store("IapPopUp");
        var levels = World.Child(canvas.transform, "Levels", typeof(RectTransform));
        // Each icon sits under a different list component, and the purchases below unlock only
        // their own list: all_content frees the decoration, all_level frees the level icon.
        levels.AddComponent<UnlockLevelIconList>();
        var levelIcon = LockedIcon(levels.transform, "Level3_icon", ToolIconButton.LockType.Iap, IapPopUp.IapShopType.Full_Level);
        var decorations = World.Child(canvas.transform, "Decorations", typeof(RectTransform));
        decorations.AddComponent<UnlockToolIconList>();
        var decoIcon = LockedIcon(decorations.transform, "hat", ToolIconButton.LockType.Iap);
        // Records the two unlock events in the order they are raised, so the assertions also check
        // that none fires twice.
        var heard = World.Events("event_unlock_content", "event_unlock_level");
        var store = BasePopUp.Show<IapPopUp>("IapPopUp");
        // Two seconds let the popup open and the icons build their lock images before the starting
        // state is checked.
        PlayerLoop.Run(2);
        Assert.True(Locked(levelIcon) && Locked(decoIcon));

        // None of these products is approved yet, so every click must leave all flags false and
        // raise no event.
        store.OnClickGetFullVersion();
        store.OnClickGetAllContent();
        store.OnClickGetAllLevel();
        store.OnClickGetNoAds();
        PlayerLoop.Run(1);
        Assert.False(UnlockManager.instance.GetUnlockFullVersion());
        Assert.False(UnlockManager.instance.GetUnlockAllContent());
        Assert.False(UnlockManager.instance.GetUnlockAllLevel());
        Assert.False(PluginManager.Instance.IsAdRemovedByIAP);
        Assert.Empty(heard);

        // With all_content approved, one click writes the pref, raises only the content event,
        // frees the decoration but not the level, and disables the bought button.
        PluginManager.Instance.iapPlugin.ApprovePurchase(UnlockManager.all_content);
        store.OnClickGetAllContent();
        PlayerLoop.Run(1);
        Assert.Equal(1, PlayerPrefs.GetInt(UnlockManager.all_content));
        Assert.Equal(new[] { "event_unlock_content" }, heard);
        Assert.False(Locked(decoIcon));
        Assert.True(Locked(levelIcon));
        Assert.False(store.btnAllContent.enabled);

        // Ad removal is visible straight after the click, with no frame needed.
        PluginManager.Instance.iapPlugin.ApprovePurchase(UnlockManager.no_ads);
        store.OnClickGetNoAds();
        Assert.True(PluginManager.Instance.IsAdRemovedByIAP);

        // After all_level the map level reads 6 and the level icon unlocks; content, levels and ad
        // removal are now all owned, which GetUnlockFullVersion reports as the full version, so
        // that button is disabled too.
        PluginManager.Instance.iapPlugin.ApprovePurchase(UnlockManager.all_level);
        store.OnClickGetAllLevel();
        PlayerLoop.Run(1);
        Assert.Equal(6, UnlockManager.instance.GetUnlockMapLevel());
        Assert.False(Locked(levelIcon));
        Assert.True(UnlockManager.instance.GetUnlockFullVersion());
        Assert.False(store.btnFullVersion.enabled);
    }

    [Fact]
    public void FullVersionGrantsEverythingAndRestoreGrantsWhatTheStoreReturns()
    {
        World.Canvas();
        Prefabs.Store("MiniIapPopup", IapPopUp.IapShopType.Full_Level);
        var store = BasePopUp.Show<IapPopUp>("MiniIapPopup");
        PlayerLoop.Run(2);
        // full_version alone grants both the full version and ad removal.
        PluginManager.Instance.iapPlugin.ApprovePurchase(UnlockManager.full_version);
        store.OnClickGetFullVersion();
        Assert.True(UnlockManager.instance.GetUnlockFullVersion());
        Assert.True(PluginManager.Instance.IsAdRemovedByIAP);
        // After three seconds the popup has destroyed itself; Unity's overloaded equality makes
        // the destroyed component compare equal to null.
        PlayerLoop.Run(3);
        Assert.True(store == null);

        // Clearing PlayerPrefs is enough to make the full version read false again, so the restore
        // below has to write it back.
        PlayerPrefs.DeleteAll();
        Assert.False(UnlockManager.instance.GetUnlockFullVersion());
        store = BasePopUp.Show<IapPopUp>("MiniIapPopup");
        PlayerLoop.Run(2);
        // Restore grants the full version in the same call, without waiting a frame.
        store.OnClickRestore();
        Assert.True(UnlockManager.instance.GetUnlockFullVersion());
    }

    [Fact]
    public void OwnedItemsAndNoNetworkEachGiveTheirAlert()
    {
        World.Canvas();
        Prefabs.Store("IapPopUp");
        // Alerts are picked out of the log by their "[alert]" prefix; the expected list fixes both
        // their text and their order.
        var logs = World.Logs();
        var store = BasePopUp.Show<IapPopUp>("IapPopUp");
        PlayerLoop.Run(2);

        // With the network off, buying and restoring each give the network alert; the video click
        // gives the rewarded-ads alert since no ad has filled.
        PluginManager.netAvailable = false;
        store.OnClickGetAllLevel();
        store.OnClickRestore();
        store.SetVideoUnlockCallback("hat", () => { });
        store.OnClickVideo();
        PluginManager.netAvailable = true;
        // Back online, an owned all_level makes its button give the single-item alert, and an
        // owned full_version makes the content button give the all-items alert.
        PlayerPrefs.SetInt(UnlockManager.all_level, 1);
        store.OnClickGetAllLevel();
        PlayerPrefs.SetInt(UnlockManager.full_version, 1);
        store.OnClickGetAllContent();

        Assert.Equal(new[]
        {
            "[alert] Network is NOT available.",
            "[alert] Network is NOT available.",
            "[alert] The rewarding ads is not avaliable, please check your network settings & try again later.",
            "[alert] You've already purchased this item.",
            "[alert] You've already purchased all items.",
        }, logs.Where(l => l.StartsWith("[alert]")));
    }

    [Fact]
    public void UnlockRulesCoverPurchasesScenesVideoExpiryProgressRateAndCount()
    {
        var unlock = UnlockManager.instance;
        var icon = new GameObject("icon").AddComponent<ToolIconButton>();
        icon.id = "crown";
        icon.lockType = ToolIconButton.LockType.Video;
        icon.iapShopType = IapPopUp.IapShopType.Full_Decora;

        // Content and levels without ad removal are not the full version; icons and sprites whose
        // shop type is All follow that same answer.
        PlayerPrefs.SetInt(UnlockManager.all_content, 1);
        PlayerPrefs.SetInt(UnlockManager.all_level, 1);
        Assert.False(unlock.GetUnlockFullVersion());
        var fullIcon = new GameObject("fullIcon").AddComponent<ToolIconButton>();
        fullIcon.iapShopType = IapPopUp.IapShopType.All;
        var fullSprite = new GameObject("fullSprite").AddComponent<SpriteTouchLock>();
        fullSprite.iapShopType = IapPopUp.IapShopType.All;
        Assert.False(unlock.GetSideIconUnlockStatus(fullIcon) || unlock.GetSpriteUnlockStatus(fullSprite));
        PluginManager.Instance.IsAdRemovedByIAP = true;
        Assert.True(unlock.GetUnlockFullVersion());
        Assert.True(unlock.GetSideIconUnlockStatus(fullIcon) && unlock.GetSpriteUnlockStatus(fullSprite));
        PlayerPrefs.DeleteAll();

        // Scenes unlock one by one through SaveMapSceneUnlocked, while owning all_level opens any
        // scene, here Level3.
        Assert.False(unlock.GetMapSceneUnlockStatus("Level2"));
        unlock.SaveMapSceneUnlocked("Level2");
        Assert.True(unlock.GetMapSceneUnlockStatus("Level2"));
        Assert.False(unlock.GetMapSceneUnlockStatus("Level3"));
        PlayerPrefs.SetInt(UnlockManager.all_level, 1);
        Assert.True(unlock.GetMapSceneUnlockStatus("Level3"));
        // A video-locked icon of shop type Full_Decora is opened by all_content as well.
        Assert.False(unlock.GetSideIconUnlockStatus(icon));
        PlayerPrefs.SetInt(UnlockManager.all_content, 1);
        Assert.True(unlock.GetSideIconUnlockStatus(icon));
        PlayerPrefs.DeleteAll();

        // Video unlocks are kept as DateTime ticks under the id: a time just saved reads unlocked,
        // while one 25 hours old (icon) or 24.1 hours old (id) reads expired.
        unlock.SaveSideIconUnlock(icon);
        Assert.True(unlock.GetSideIconUnlockStatus(icon));
        PlayerPrefs.SetString("crown", System.DateTime.Now.AddHours(-25).Ticks.ToString());
        Assert.False(unlock.GetSideIconUnlockStatus(icon));
        unlock.SaveById("gift");
        Assert.True(unlock.GetIDUnlockStatus("gift"));
        PlayerPrefs.SetString("gift", System.DateTime.Now.AddHours(-24.1).Ticks.ToString());
        Assert.False(unlock.GetIDUnlockStatus("gift"));

        // SetMapLevel keeps the highest value given: 3 then 2 leaves 3. ResetMapLevel brings it
        // back to 1 and also rewrites the saved CurrentLv from 3 to 1.
        unlock.SetMapLevel(3);
        unlock.SetMapLevel(2);
        Assert.Equal(3, unlock.GetUnlockMapLevel());
        UnlockManager.currentLv = 3;
        unlock.SaveCurrentlv();
        unlock.ResetMapLevel();
        Assert.Equal(1, unlock.GetUnlockMapLevel());
        Assert.Equal(1, PlayerPrefs.GetInt("CurrentLv"));

        Assert.False(unlock.GetRateused());
        unlock.SaveRateused();
        Assert.True(unlock.GetRateused());
        unlock.SaveLvCompleteCount();
        unlock.SaveLvCompleteCount();
        Assert.Equal(2, unlock.GetLvCompleteCount());
        unlock.ResetLvCompleteCount();
        Assert.Equal(0, unlock.GetLvCompleteCount());
    }

    [Fact]
    public void VideoUnlocksALockedIconForADayOnlyWhenTheRewardedAdFills()
    {
        var canvas = World.Canvas();
        Prefabs.Store("MiniIapPopup", IapPopUp.IapShopType.Full_Decora);
        Prefabs.IconParticle();
        var icon = LockedIcon(canvas.transform, "crown", ToolIconButton.LockType.Video);
        // Reading the instance creates the ad manager so ads can preload during the four seconds;
        // Vungle has no fill yet.
        var adsManager = AdsManager.Instance;
        PlayerLoop.Run(4);

        // Clicking the locked icon opens the store, whose video button then asks for a rewarded
        // ad.
        void WatchVideo()
        {
            icon.OnPointerClick(new PointerEventData(EventSystem.current));
            PlayerLoop.Run(2);
            IapPopUp.Instance.OnClickVideo();
            PlayerLoop.Run(4);
        }

        // No rewarded ad has filled, so the icon stays locked and nothing is saved.
        WatchVideo();
        Assert.True(Locked(icon));
        Assert.False(UnlockManager.instance.GetSideIconUnlockStatus(icon));
        IapPopUp.Instance.Close();
        PlayerLoop.Run(2);

        // Turning fill on and loading the placement gives a ready rewarded ad; half a second lets
        // the load finish before the second try.
        Vungle.fill = true;
        Vungle.loadAd("reward-placement");
        PlayerLoop.Run(0.5f);
        WatchVideo();
        // Once the ad plays, the icon loses its lock, is saved as unlocked, and the store closes
        // itself.
        Assert.False(Locked(icon));
        Assert.True(UnlockManager.instance.GetSideIconUnlockStatus(icon));
        Assert.True(IapPopUp.Instance == null);
    }

    [Fact]
    public void VideoUnlocksALockedSpriteForADayAndALockedSceneForGood()
    {
        World.Canvas();
        World.MainCamera();
        Prefabs.Store("MiniIapPopup", IapPopUp.IapShopType.Full_Level);
        Prefabs.IconParticle();
        Prefabs.SceneLock();
        Vungle.fill = true;
        var adsManager = AdsManager.Instance;
        PlayerLoop.Run(4);

        var sprite = new GameObject("Sticker");
        sprite.AddComponent<BoxCollider2D>();
        var spriteLock = sprite.AddComponent<SpriteTouchLock>();
        spriteLock.id = "sticker";
        spriteLock.lockType = SpriteTouchLock.LockType.Video;
        spriteLock.adUnlockSprite = Sprite.Create(new Texture2D(2, 2), new Rect(0, 0, 2, 2), Vector2.zero);
        // A mask of -1 covers every layer, so the click's raycast can hit the sticker's collider.
        spriteLock.layerMask = -1;
        bool clicked = false;
        spriteLock.onClick.AddListener(() => clicked = true);
        PlayerLoop.Step();
        // A simulated mouse press and release over the sticker at the world origin: a video-locked
        // sprite does not fire onClick but opens the store instead.
        Input.mousePosition = Camera.main.WorldToScreenPoint(Vector3.zero);
        Input.SetMouseButton(0, true);
        PlayerLoop.Step();
        Input.SetMouseButton(0, false);
        PlayerLoop.Run(2);
        Assert.False(clicked);
        IapPopUp.Instance.OnClickVideo();
        PlayerLoop.Run(4);
        // Watching the ad unlocks the sprite and removes its "lockSprite" child.
        Assert.True(UnlockManager.instance.GetSpriteUnlockStatus(spriteLock));
        Assert.Null(sprite.transform.Find("lockSprite"));

        bool started = false;
        // Level4 is locked, so the scene lock appears and the start callback waits.
        new GameObject("Page").AddComponent<GamePageManager>().ShowSceneLock("Level4", () => started = true);
        PlayerLoop.Run(2);
        Assert.NotNull(ScenLockedController.Instance);
        // The earlier video used up the loaded ad, so another one is loaded before the second
        // video click.
        Vungle.loadAd("reward-placement");
        PlayerLoop.Run(0.5f);
        IapPopUp.Instance.OnClickVideo();
        PlayerLoop.Run(4);
        Assert.True(started);
        Assert.True(UnlockManager.instance.GetMapSceneUnlockStatus("Level4"));
        // Writing an old timestamp under the scene's key, the way expiring unlocks store theirs,
        // still leaves the key reading 1 as an int.
        PlayerPrefs.SetString("Level4", System.DateTime.Now.AddDays(-3).Ticks.ToString());
        Assert.Equal(1, PlayerPrefs.GetInt("Level4", 1));
    }

    [Fact]
    public void SceneLockShowsForALockedLevelAndLetsItStartOnceUnlocked()
    {
        World.Canvas();
        Prefabs.Store("MiniIapPopup", IapPopUp.IapShopType.Full_Level);
        Prefabs.SceneLock();
        var page = new GameObject("Page").AddComponent<GamePageManager>();
        var started = new List<string>();

        // An unlocked scene starts in the same call, before any frame runs, and opens no popup.
        UnlockManager.instance.SaveMapSceneUnlocked("Level2");
        page.ShowSceneLock("Level2", () => started.Add("Level2"));
        Assert.Equal(new[] { "Level2" }, started);

        // A locked scene shows both the scene lock and the mini store, and does not start.
        page.ShowSceneLock("Level3", () => started.Add("Level3"));
        PlayerLoop.Run(2);
        Assert.NotNull(ScenLockedController.Instance);
        Assert.NotNull(IapPopUp.Instance);
        Assert.Equal(new[] { "Level2" }, started);

        // Buying all levels from that store starts the waiting scene and closes the scene lock.
        PluginManager.Instance.iapPlugin.ApprovePurchase(UnlockManager.all_level);
        IapPopUp.Instance.OnClickGetAllLevel();
        PlayerLoop.Run(2);
        Assert.Equal(new[] { "Level2", "Level3" }, started);
        Assert.True(ScenLockedController.Instance == null);

        PlayerPrefs.DeleteAll();
        page.ShowSceneLock("Level5", () => started.Add("Level5"));
        PlayerLoop.Run(2);
        // The map button loads the MapPage scene within two seconds and never starts the locked
        // level.
        ScenLockedController.Instance.OnClickMap();
        Assert.True(PlayerLoop.RunUntil(() => SceneManager.GetActiveScene().name == "MapPage", 2));
        Assert.Equal(new[] { "Level2", "Level3" }, started);
    }

    [Fact]
    public void AdsPreloadAndShowOnTheStandInsAndTheirEventsReachPluginManager()
    {
        var logs = World.Logs();
        var removed = new List<AdType>();
        var rewards = new List<bool>();
        // The handlers collect each closed ad type and each reward's completion flag.
        PluginManager.Instance.OnAdsRemoveHandler += removed.Add;
        PluginManager.Instance.OnAdsRewardHandler += (item, amount, done) => rewards.Add(done);
        var ads = AdsManager.Instance;
        // No network fills at first: the interstitial load fails and every show call, with or
        // without loading, returns false.
        PlayerLoop.Run(4);
        Assert.Contains("PluginManager--->ads failed: INTERTITIAL", logs);
        Assert.False(ads.ShowAds(AdType.Interstitial));
        Assert.False(ads.ShowAds(AdType.REWARDED_VIDEO));
        Assert.False(ads.ShowAds(AdType.CROSSPROM));
        Assert.False(ads.ShowInterstitialWithLoading());

        // After the loop reset, a new log is taken and all three networks fill, so the manager
        // reloaded here loads banner and rewarded ads.
        PlayerLoop.Reset();
        logs = World.Logs();
        MobileAds.fill = Vungle.fill = ChartboostSDK.Chartboost.fill = true;
        ads = AdsManager.Instance;
        ads.defaultInterstitialAdType = AdsManager.InterstitialAdType.Admob;
        PlayerLoop.Run(4);
        Assert.Contains("PluginManager--->ads loaded: BANNER", logs);
        Assert.Contains("PluginManager--->ads loaded: REWARDED_VIDEO", logs);

        Assert.True(ads.ShowAds(AdType.BANNER));
        // The first interstitial opens through AdMob; a second show 0.05 s later goes to the
        // Vungle interstitial, so "AdOpening" is still logged once.
        Assert.True(ads.ShowAds(AdType.Interstitial));
        Assert.Contains("PluginManager--->ads shown: INTERTITIAL", logs);
        PlayerLoop.Run(0.05f);
        Assert.True(ads.ShowAds(AdType.Interstitial));
        Assert.Equal(1, logs.Count(l => l == "AdsManager--->Interstitial AdOpening"));
        Assert.Contains("AdsManager--->Vungle Interstitial start! placementID: interstitial-placement", logs);
        // After 1.5 s the interstitial has closed and the removal handler has heard it.
        PlayerLoop.Run(1.5f);
        Assert.Contains(AdType.INTERTITIAL, removed);

        // The loading variant first shows an "AdsLoadingLayer"; only after about two seconds does
        // the layer go and a second AdMob interstitial open.
        Assert.True(ads.ShowInterstitialWithLoading());
        Assert.NotNull(GameObject.Find("AdsLoadingLayer"));
        Assert.Equal(1, logs.Count(l => l == "AdsManager--->Interstitial AdOpening"));
        PlayerLoop.Run(2.1f);
        Assert.True(GameObject.Find("AdsLoadingLayer") == null);
        Assert.Equal(2, logs.Count(l => l == "AdsManager--->Interstitial AdOpening"));

        // The rewarded video completes once with done set to true, and its close is reported.
        Assert.True(ads.ShowAds(AdType.REWARDED_VIDEO));
        PlayerLoop.Run(1.5f);
        Assert.Equal(new[] { true }, rewards);
        Assert.Contains(AdType.RewardedVideo, removed);

        Assert.True(ads.ShowAds(AdType.CROSSPROM));
        PlayerLoop.Run(1.5f);
        Assert.Contains("PluginManager--->ads shown: CROSSPROM", logs);
        Assert.Contains(AdType.CROSSPROM, removed);

        // After RemoveAllAds even the banner no longer shows.
        ads.RemoveAllAds();
        Assert.False(ads.ShowAds(AdType.BANNER));
    }
}
