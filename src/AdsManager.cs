/*
 * Loads and shows ads from several mobile ad SDKs behind one persistent singleton component.
 * Google Mobile Ads supplies a banner and interstitials, Vungle supplies a rewarded video and an
 * alternative interstitial, and Chartboost supplies a cross-promotion interstitial. Ad IDs come
 * from PluginManager.Instance.adsPlugin.GetAdId, and each load, failure, show, close and reward
 * goes back to PluginManager through the private callback methods at the end. Preloading runs
 * once, from Start or from PreloadAllAds, guarded by a shared flag. SDK events set ready flags or
 * fill the interstitial list, and ShowAds, ShowInterstitialWithLoading and RemoveAd read and clear
 * that state.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using GoogleMobileAds.Api;
using System;

public class AdsManager : MonoBehaviour
{
    /// <summary>
    /// The one live instance; Awake sets it, so any later copy destroys itself.
    /// </summary>
    private static AdsManager m_instance;
    /// <summary>
    /// Adding the component runs its Awake at once, which stores it in m_instance and keeps it
    /// across scene loads, so the returned component is the singleton.
    /// </summary>
    public static AdsManager Instance
    {
        get {
            if (m_instance == null)
            {
                GameObject go = new GameObject("[AdsManager]");

                return go.AddComponent<AdsManager>();
            }
            return m_instance;
        }
    }
    private void Awake()
    {
        // A second copy, e.g. one placed in a newly loaded scene, removes its whole GameObject and
        // leaves the first instance in place.
        if (m_instance)
        {
            Destroy(gameObject);
            return;
        }
        this.name = "[AdsManager]";
        m_instance = this;

        DontDestroyOnLoad(this.gameObject);
    }

    /// <summary>
    /// Which provider ShowAds and ShowInterstitialWithLoading try first for an interstitial; the
    /// other one is the fallback.
    /// </summary>
    public enum InterstitialAdType
    {
        Admob,
        Vungle
    }

    /// <summary>
    /// Used only as indexes into _vunglePlacementArray: 0 is the rewarded placement and 1 the
    /// interstitial one, so placement order in the configured ID string matters.
    /// </summary>
    private enum VungleID
    {
        Reward,
        Intertitial
    }

    /// <summary>
    /// Passed to AdsLoadingLayer.ShowAdsBlock for every interstitial started through
    /// ShowInterstitialWithLoading.
    /// </summary>
    public AdsLoadingLayer.AdsLoadingStudio studio;

    public InterstitialAdType defaultInterstitialAdType;

    /// <summary>
    /// When set, banner and Google interstitial requests are built with child-directed treatment,
    /// the under-age-of-consent extra and a G maximum content rating.
    /// </summary>
    public bool forKids = false;
    /// <summary>
    /// Shared by the coroutine and PreloadAllAds so the whole preload set runs at most once per
    /// instance.
    /// </summary>
    private bool _isPreloaded;
    private void Start()
    {
        StartCoroutine(_PreloadAllAds());
    }

    /// <summary>
    /// Spaces out the SDK setups: after 0.2 s Vungle starts, 2 s later the banner loads, then 0.5 s
    /// apart the interstitial and the cross-promotion SDK, about 3.2 s in all. A repeated run only
    /// yields one frame and stops.
    /// </summary>
    private IEnumerator _PreloadAllAds()
    {
        if (_isPreloaded)
        {
            yield return null;
            yield break;
        }
        _isPreloaded = true;

        yield return new WaitForSeconds(0.2f);

        PreloadVungleAds();
        yield return new WaitForSeconds(2);

        PreLoadBannerAds();
        yield return new WaitForSeconds(0.5f);

        PreloadAdmobInterintialAds();
        yield return new WaitForSeconds(0.5f);

        PreloadCrosspromAds();
    }

    /// <summary>
    /// The same preload set without delays; it does nothing if the coroutine already set the flag,
    /// and if it runs before Start the coroutine skips its work.
    /// </summary>
    public void PreloadAllAds()
    {
        if (_isPreloaded)
        {
            return;
        }
        _isPreloaded = true;

        PreLoadBannerAds();
        PreloadAdmobInterintialAds();
        PreloadVungleAds();
        PreloadCrosspromAds();
    }

    #region Banner
    /// <summary>
    /// Null until a banner ID is available; RemoveAllAds sets it back to null.
    /// </summary>
    private BannerView _bannerView;
    /// <summary>
    /// Set by ShowAds(BANNER) so a banner that finishes loading later still appears; otherwise a
    /// freshly loaded banner is hidden.
    /// </summary>
    private bool _isNeedBannerShow;
    private void PreLoadBannerAds()
    {
        // A null or empty ID skips the banner entirely, leaving _bannerView null so
        // ShowAds(BANNER) returns false.
        string bannerAdId = PluginManager.Instance.adsPlugin.GetAdId(AdType.BANNER);
        if (String.IsNullOrEmpty(bannerAdId))
        {
            return;
        } 
        Debug.Log("AdsManager--->PreLoadBannerAds: " + bannerAdId);
        _bannerView = new BannerView(bannerAdId, AdSize.SmartBanner, AdPosition.Bottom);
        AdRequest request = null;
        if(forKids){
            request = new AdRequest.Builder()
                .TagForChildDirectedTreatment (true)
                .AddExtra("tag_for_under_age_of_consent", "true")
                .AddExtra("max_ad_content_rating", "G")
                .Build();
        }else{
            request = new AdRequest.Builder().Build();
        }
        // load the banner with the request.
        _bannerView.LoadAd(request);

        _bannerView.OnAdLoaded += delegate (object sender, EventArgs e)
        {
            Debug.Log("AdsManager--->BannerView loaded! ");
            // SetBannerVisible does not change this flag, so the state chosen here on load follows
            // ShowAds only.
            if (_isNeedBannerShow)
            {
                _bannerView.Show();
                Debug.Log("---OnAdLoaded ShowBanner");
            }
            else
            {
                _bannerView.Hide();
                Debug.Log("---OnAdLoaded HideBanner");
            }

            OnAdsLoaded(AdType.BANNER);
        };

        _bannerView.OnAdFailedToLoad += delegate (object sender, AdFailedToLoadEventArgs e)
        {
            Debug.Log("AdsManager--->BannerView Failed to load: " + e.Message);

            OnAdsLoadFailed(AdType.BANNER);
        };

        _bannerView.OnAdClosed += delegate (object sender, EventArgs e)
        {
            Debug.Log("AdsManager--->BannerView closed");
            OnAdsClose(AdType.BANNER);
        };

        _bannerView.OnAdOpening += delegate (object sender, EventArgs e)
        {
            Debug.Log("AdsManager--->BannerView opening");
        };

        _bannerView.OnAdLeavingApplication += delegate (object sender, EventArgs e)
        {
            Debug.Log("AdsManager--->BannerView LeavingApplication");
        };
    }
    #endregion

    #region Interstitial Ads
    /// <summary>
    /// Loaded but not yet shown Google interstitials; an ad joins only when its OnAdLoaded fires,
    /// and the show paths take index 0 first.
    /// </summary>
    private List<InterstitialAd> _interstitials = new List<InterstitialAd>();
    /// <summary>
    /// Lets ShowAds fall back to the other provider when the default one has nothing ready.
    /// </summary>
    private bool showInterstitialAsPossible = true;
    private void PreloadAdmobInterintialAds()
    {
        string intertitialAdId = PluginManager.Instance.adsPlugin.GetAdId(AdType.INTERTITIAL);
        if (String.IsNullOrEmpty(intertitialAdId))
        {
            return;
        } 

        Debug.Log("AdsManager--->PreloadInterintialAds: " + intertitialAdId);
        // Each call creates a new ad object with its own handlers, so every shown ad is replaced
        // by calling this again.
        InterstitialAd interstitial = new InterstitialAd(intertitialAdId);
        AdRequest request = null;
        if(forKids){
            request = new AdRequest.Builder()
                .TagForChildDirectedTreatment (true)
                .AddExtra("tag_for_under_age_of_consent", "true")
                .AddExtra("max_ad_content_rating", "G")
                .Build();
        }else{
            request = new AdRequest.Builder().Build();
        }
        interstitial.LoadAd(request);

        interstitial.OnAdLoaded += delegate (object sender, EventArgs e)
        {
            Debug.Log("AdsManager--->Interstitial loaded!!! ");

            OnAdsLoaded(AdType.INTERTITIAL);

            _interstitials.Add(interstitial);
        };

        interstitial.OnAdFailedToLoad += delegate (object sender, AdFailedToLoadEventArgs e)
        {
            Debug.Log("AdsManager--->Interstitial failed loaded!!! "+ e.Message);
            OnAdsLoadFailed(AdType.INTERTITIAL);
        };

        // The closed ad is destroyed here; the show paths have already removed it from
        // _interstitials.
        interstitial.OnAdClosed += delegate (object sender, EventArgs e)
        {
            Debug.Log("AdsManager--->Interstitial Closed");
            interstitial.Destroy();
            OnAdsClose(AdType.INTERTITIAL);
        };

        interstitial.OnAdOpening += delegate (object sender, EventArgs e)
        {
            Debug.Log("AdsManager--->Interstitial AdOpening");
            OnAdsShow(AdType.INTERTITIAL);
        };

        interstitial.OnAdLeavingApplication += delegate (object sender, EventArgs e)
        {
            Debug.Log("AdsManager--->Interstitial LeavingApplication");
        };
    }
    #endregion

    #region VungleAds
    /// <summary>
    /// Set by adPlayableEvent for a non-interstitial placement and cleared when ShowAds plays the
    /// rewarded ad.
    /// </summary>
    private bool _isRewardAdsReady;
    private bool _isVungleIntertitialAdsReady;
    /// <summary>
    /// Placement IDs in configured order, without the app ID and without empty entries.
    /// </summary>
    private string[] _vunglePlacementArray;

    private void PreloadVungleAds()
    {
        // The rewarded-video ID string holds the Vungle app ID followed by comma-separated
        // placements; for "app,rew,,int" the app ID is "app" and the placements become
        // ["rew","int"], since the empty part is skipped.
        string[] ids = PluginManager.Instance.adsPlugin.GetAdId(AdType.REWARDED_VIDEO).Split(',');
        string id = ids[0];

        List<string> placementList = new List<string>();
        for (int i = 1; i < ids.Length; i++)
        {
            string placementId = ids[i];
            Debug.Log("AdsManager--->Vungle ID: " + placementId);
            if (placementId != string.Empty)
            {
                placementList.Add(placementId);
            }
        }

        _vunglePlacementArray = placementList.ToArray();
        Vungle.init(id, _vunglePlacementArray);

        string vungleIntertitialPlacement = string.Empty;
        // With fewer than two placements this stays empty, and since no loaded placement ID is
        // empty, every Vungle event below takes the rewarded branch.
        if (_vunglePlacementArray.Length > 1)
        {
            vungleIntertitialPlacement = _vunglePlacementArray[(int)VungleID.Intertitial];
        }

        // The three handlers below route by placement: a match with the interstitial placement
        // reports INTERTITIAL, any other placement reports REWARDED_VIDEO.
        Vungle.onAdStartedEvent += (placementID) =>
        {
            if (vungleIntertitialPlacement == placementID)
            {
                Debug.Log("AdsManager--->Vungle Interstitial start! placementID: " + placementID);
                OnAdsShow(AdType.INTERTITIAL);
            }else{
                Debug.Log("AdsManager--->Vungle RewardAds start! placementID: " + placementID);
                OnAdsShow(AdType.REWARDED_VIDEO);
            }
        };

        Vungle.onAdFinishedEvent += (placementID, args) =>
        {
            if (vungleIntertitialPlacement == placementID)
            {
                Debug.Log("AdsManager--->Vungle Interstitial Closed");
                OnAdsClose(AdType.INTERTITIAL);
            }else{
                Debug.Log("AdsManager--->Vungle RewardAds Finished: " + args.IsCompletedView + " placementID: " + placementID);

                // The reward is reported before the close, with IsCompletedView telling
                // PluginManager whether the video was watched to the end.
                OnAdsReward(placementID, args.IsCompletedView);
                OnAdsClose(AdType.REWARDED_VIDEO);
            }
        };

        Vungle.adPlayableEvent += (placementID, adPlayable) =>
        {
            if (vungleIntertitialPlacement == placementID)
            {
                // A not-playable event changes nothing, so a ready flag keeps its value.
                if (adPlayable)
                {
                    Debug.Log("AdsManager--->Vungle Intertitial is ready to play! placementID: " + placementID);
                    OnAdsLoaded(AdType.INTERTITIAL);

                    _isVungleIntertitialAdsReady = true;
                }
            }
            else
            {
                if (adPlayable)
                {
                    Debug.Log("AdsManager--->Vungle RewardAds is ready to play! placementID: " + placementID);
                    OnAdsLoaded(AdType.REWARDED_VIDEO);

                    _isRewardAdsReady = adPlayable;
                }
            }
        };

        Vungle.onLogEvent += (obj) =>
        {
        };

        // Loads every placement once the SDK is up; later loads happen only right after a
        // placement is played.
        Vungle.onInitializeEvent += () =>
        {
            Debug.Log("AdsManager--->Vungle SDK initialized!");

            foreach (string placement in _vunglePlacementArray)
            {
                Vungle.loadAd(placement);
            }
        };

        Debug.Log("AdsManager--->Vungle.VersionInfo: " + Vungle.VersionInfo);
    }
    #endregion

    #region CrosspromAds
    /// <summary>
    /// Set when Chartboost caches an interstitial and cleared when ShowAds shows it; auto-caching
    /// is turned on so it can be set again.
    /// </summary>
    private bool _isCrosspromAdsReady;
    private void PreloadCrosspromAds()
    {
        string adId = PluginManager.Instance.adsPlugin.GetAdId(AdType.CROSSPROM);
        // The first two comma-separated parts go to CreateWithAppId; with fewer than two parts the
        // SDK is never created and no delegates are attached.
        string[] ids = adId.Split(',');
        if (ids.Length < 2)
        {
            Debug.Log("AdsManager--->Error crossprom ads id!");
            return;
        }

        Debug.Log(string.Format("AdsManager--->PreloadCrosspromAds {0}", ids[0]));
        ChartboostSDK.Chartboost.CreateWithAppId(ids[0], ids[1]);
        ChartboostSDK.Chartboost.cacheInterstitial(ChartboostSDK.CBLocation.Default);
        ChartboostSDK.Chartboost.setAutoCacheAds(true);

        SetupDelegates();
    }

    private void SetupDelegates()
    {
        ChartboostSDK.Chartboost.didInitialize += cbDidInitialize;

        ChartboostSDK.Chartboost.didFailToLoadInterstitial += cbDidFailToLoadInterstitial;

        ChartboostSDK.Chartboost.didDismissInterstitial += cbDidDismissInterstitial;

        ChartboostSDK.Chartboost.didCloseInterstitial += cbDidCloseInterstitial;

        ChartboostSDK.Chartboost.didClickInterstitial += cbDidClickInterstitial;

        ChartboostSDK.Chartboost.didCacheInterstitial += cbDidCacheInterstitial;

        ChartboostSDK.Chartboost.shouldDisplayInterstitial += cbShouldDisplayInterstitial;
    }

    private void cbDidInitialize(bool status)
    {
        Debug.Log("AdsManager--->CrosspromAds DidInitialize !!! " + status);
    }

    private void cbDidFailToLoadInterstitial(ChartboostSDK.CBLocation location, ChartboostSDK.CBImpressionError error)
    {
        Debug.Log("AdsManager--->CrosspromAds failed loaded!!! " + error);

        OnAdsLoadFailed(AdType.CROSSPROM);
    }

    /// <summary>
    /// Dismissal, not close, is what reports CROSSPROM closed to PluginManager.
    /// </summary>
    private void cbDidDismissInterstitial(ChartboostSDK.CBLocation location)
    {
        Debug.Log("AdsManager--->CrosspromAds didDismiss: " + location);
        OnAdsClose(AdType.CROSSPROM);
    }

    private void cbDidCloseInterstitial(ChartboostSDK.CBLocation location)
    {
        Debug.Log("AdsManager--->CrosspromAds didClose: " + location);       
    }

    private void cbDidClickInterstitial(ChartboostSDK.CBLocation location)
    {
        Debug.Log("AdsManager--->CrosspromAds didClick: " + location);        
    }

    private void cbDidCacheInterstitial(ChartboostSDK.CBLocation location)
    {
        Debug.Log("AdsManager--->CrosspromAds is ready to play! location: " + location);
        _isCrosspromAdsReady = true;
    }

    /// <summary>
    /// Returning true lets the display go ahead; the show is reported here, before the ad appears.
    /// </summary>
    private bool cbShouldDisplayInterstitial(ChartboostSDK.CBLocation location)
    {
        Debug.Log("AdsManager--->CrosspromAds ShouldDisplay @" + location);
        OnAdsShow(AdType.CROSSPROM);
        return true;
    }

    private void cbDidDisplayInterstitial(ChartboostSDK.CBLocation location)
    {
        Debug.Log("AdsManager--->CrosspromAds didDisplay: " + location);
    }
    #endregion

    #region Show Ads
    /// <summary>
    /// Picks an interstitial that is ready now, default provider first, and hands its show to
    /// AdsLoadingLayer.ShowAdsBlock with 2 and studio. True means only that a block was started,
    /// not that an ad appeared; false means neither provider had one ready. Unlike ShowAds, the
    /// fallback here does not depend on showInterstitialAsPossible.
    /// </summary>
    public bool ShowInterstitialWithLoading()
    {
        bool showAdmobIntertitial = false;
        bool showVungleIntertitial = false;

        if (_interstitials.Count > 0)
        {
            showAdmobIntertitial = true;
        }
        if (_isVungleIntertitialAdsReady)
        {
            showVungleIntertitial = true;
        }

        // The actions check readiness again because they run from the loading block callback, by
        // which time the ad may have been used by another show call.
        Action callAdmobIntertitial = () =>
        {
            if (_interstitials.Count > 0)
            {
                InterstitialAd interstitial = _interstitials[0];
                interstitial.Show();

                // Removing the shown ad keeps index 0 pointing at an unshown ad; the preload then
                // adds a replacement once it loads.
                _interstitials.Remove(interstitial);

                PreloadAdmobInterintialAds();
            }
        };
        Action callVungleIntertitial = () => {
            if (_isVungleIntertitialAdsReady)
            {
                Vungle.playAd (_vunglePlacementArray [(int)VungleID.Intertitial]);
                // The flag is cleared before reloading so the next adPlayableEvent for this
                // placement sets it again.
                _isVungleIntertitialAdsReady = false;
                Vungle.loadAd (_vunglePlacementArray [(int)VungleID.Intertitial]);
            }
        };

        if (defaultInterstitialAdType == InterstitialAdType.Vungle)
        {
            if (showVungleIntertitial)
            {
                AdsLoadingLayer.ShowAdsBlock(() => {
                    callVungleIntertitial.Invoke();
                }, 2, studio);
                return true;
            }
            else if (showAdmobIntertitial)
            {
                AdsLoadingLayer.ShowAdsBlock(() => {
                    callAdmobIntertitial.Invoke();
                }, 2, studio);
                return true;
            }
        }
        else if (defaultInterstitialAdType == InterstitialAdType.Admob)
        {
            if (showAdmobIntertitial)
            {
                AdsLoadingLayer.ShowAdsBlock(() => {
                    callAdmobIntertitial.Invoke();
                }, 2, studio);
                return true;
            }
            else if (showVungleIntertitial)
            {
                AdsLoadingLayer.ShowAdsBlock(() => {
                    callVungleIntertitial.Invoke();
                }, 2, studio);
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Shows an ad of the given type right away and returns whether one was started. Types with
    /// nothing ready, and an interstitial default that matches neither branch, fall through to
    /// false.
    /// </summary>
    public bool ShowAds(AdType type)
    {
        Debug.Log("AdsManager---> ShowAds: " + type);

        switch (type)
        {
            case AdType.BANNER:
                // Set before the null check, so a banner that loads later is still shown.
                _isNeedBannerShow = true;
                if (_bannerView == null)
                    return false;
                _bannerView.Show();
                return true;
            case AdType.INTERTITIAL:
                Func<bool> showAdmobInterintial = () => {
                    if (_interstitials.Count > 0)
                    {
                        // As in ShowInterstitialWithLoading, the shown ad is dropped from the ready
                        // list and a replacement is loaded.
                        InterstitialAd interstitial = _interstitials[0];
                        interstitial.Show();
                        _interstitials.Remove(interstitial);

                        PreloadAdmobInterintialAds();
                        return true;
                    }
                    return false;
                };

                // The same play, clear and reload sequence as in ShowInterstitialWithLoading.
                Func<bool> showVungleInterintial = () => {
                    if (_isVungleIntertitialAdsReady)
                    {
                        Vungle.playAd(_vunglePlacementArray[(int)VungleID.Intertitial]);
                        _isVungleIntertitialAdsReady = false;
                        Vungle.loadAd(_vunglePlacementArray[(int)VungleID.Intertitial]);
                        return true;
                    }
                    return false;
                };

                if (defaultInterstitialAdType == InterstitialAdType.Vungle)
                {
                        bool shown = showVungleInterintial.Invoke();
                        // e.g. Vungle default, no Vungle ad ready, one loaded Google ad: the first
                        // call returns false, the fallback shows the Google ad and true is
                        // returned.
                        if (!shown && showInterstitialAsPossible)
                        {
                            shown = showAdmobInterintial.Invoke();
                        }
                        return shown;
                }
                else if (defaultInterstitialAdType == InterstitialAdType.Admob)
                {
                        bool shown = showAdmobInterintial.Invoke();
                        if (!shown && showInterstitialAsPossible)
                        {
                            shown = showVungleInterintial();
                        }
                        return shown;
                }
                break;
            case AdType.REWARDED_VIDEO:
                if (_isRewardAdsReady)
                {
                    Dictionary<string, object> options = new Dictionary<string, object>();
                    options.Add("alertText", "You will lose the reward if you didn't watch the full video.");
                    options.Add("closeText", "Stop");
                    options.Add("continueText", "Continue");
                    Vungle.playAd(options, _vunglePlacementArray[(int)VungleID.Reward]);
                    // The flag is cleared and the same placement reloaded, so a second call before
                    // the next playable event returns false.
                    _isRewardAdsReady = false;
                    Vungle.loadAd(_vunglePlacementArray[(int)VungleID.Reward]);
                    return true;
                }
                break;
            case AdType.CROSSPROM:
                if (_isCrosspromAdsReady)
                {
                    // Chartboost keeps caching on its own, so only the local flag is cleared here.
                    ChartboostSDK.Chartboost.showInterstitial(ChartboostSDK.CBLocation.Default);
                    _isCrosspromAdsReady = false;
                    return true;
                }
                break;
        }
        return false;
    }

    /// <summary>
    /// Drops a single ad: the banner is destroyed, or the oldest loaded interstitial is removed and
    /// destroyed; other types do nothing.
    /// </summary>
    public void RemoveAd(AdType type)
    {
        switch (type)
        {
            case AdType.BANNER:
                if (_bannerView != null)
                    _bannerView.Destroy();
                break;
            case AdType.INTERTITIAL:
                if(_interstitials.Count > 0)
                {
                    InterstitialAd interstitial = _interstitials[0];
                    _interstitials.RemoveAt(0);
                    interstitial.Destroy();
                }
                break;
            case AdType.REWARDED_VIDEO:
                break;
            case AdType.CROSSPROM:
                break;
        }
    }

    /// <summary>
    /// Destroys every loaded interstitial and the banner and forgets both; Vungle and Chartboost
    /// ads are untouched. ShowAds(BANNER) then returns false until a new banner is created.
    /// </summary>
    public void RemoveAllAds()
    {
        foreach (InterstitialAd interstitial in _interstitials)
        {
            interstitial.Destroy();
        }
        if(_bannerView != null)
        {
            _bannerView.Destroy();
        }
        _interstitials.Clear();
        _bannerView = null;
    }
    #endregion

    #region UnityButton
    /// <summary>
    /// Shows or hides an existing banner without touching _isNeedBannerShow; does nothing when
    /// there is no banner.
    /// </summary>
    public void SetBannerVisible(bool visible)
    {
        if (_bannerView == null)
            return;
        if (visible)
        {
            _bannerView.Show();
        }else
        {
            _bannerView.Hide();
        }
    }
    #endregion

    #region CallBack
    /// <summary>
    /// These forward to PluginManager: show maps to OnAdsExpanded, close to OnAdsCollapsed, and a
    /// reward passes only the completed flag, not the placement ID.
    /// </summary>
    private void OnAdsLoaded(AdType type)
    {
        PluginManager.Instance.OnAdsLoaded(type);
    }

    private void OnAdsLoadFailed(AdType type)
    {
        PluginManager.Instance.OnAdsFailed(type);
    }

    private void OnAdsShow(AdType type)
    {
        PluginManager.Instance.OnAdsExpanded(type);
    }

    private void OnAdsClose(AdType type)
    {
        PluginManager.Instance.OnAdsCollapsed(type);
    }

    private void OnAdsReward(string placementID, bool completed)
    {
        PluginManager.Instance.OnRewarded(completed);
    }
    #endregion
}
