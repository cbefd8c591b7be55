// Stand-ins for the ad SDKs (not here): Google Mobile Ads, Vungle and Chartboost. They answer
// "no fill" by default, so loads fail; only a test's own call (fill = true) makes them fill, so
// that the show, close and reward paths can run. Answers come later on the clock, as the SDKs'
// callbacks do; a shown ad closes after adLength seconds.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public static class MobileAds
    {
        static MobileAds() { PlayerLoop.s_OnReset += () => fill = false; }
        /// <summary>For tests only: whether ad requests are filled.</summary>
        public static bool fill;
        public static float adLength = 1f;
    }

    public class AdSize
    {
        public static readonly AdSize SmartBanner = new AdSize();
    }
    public enum AdPosition { Top, Bottom, Center }

    public class AdRequest
    {
        public bool childDirected;
        public readonly Dictionary<string, string> extras = new Dictionary<string, string>();
        public class Builder
        {
            readonly AdRequest m_Request = new AdRequest();
            public Builder TagForChildDirectedTreatment(bool value) { m_Request.childDirected = value; return this; }
            public Builder AddExtra(string key, string value) { m_Request.extras[key] = value; return this; }
            public AdRequest Build() => m_Request;
        }
    }

    public class AdFailedToLoadEventArgs : EventArgs
    {
        public string Message { get; set; }
    }

    public abstract class AdBase
    {
        public event EventHandler<EventArgs> OnAdLoaded, OnAdClosed, OnAdOpening, OnAdLeavingApplication;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public string adUnitId { get; }
        public bool loaded { get; private set; }
        bool m_Destroyed;
        protected AdBase(string adUnitId) { this.adUnitId = adUnitId; }
        /// <summary>
        /// The request's child-directed tag and extras are ignored here; the real SDK sends them
        /// with the ad request.
        /// </summary>
        public void LoadAd(AdRequest request) => PlayerLoop.CallLater(0.1f, () =>
        {
            if (m_Destroyed) return;
            loaded = MobileAds.fill;
            if (loaded) OnAdLoaded?.Invoke(this, EventArgs.Empty);
            else OnAdFailedToLoad?.Invoke(this, new AdFailedToLoadEventArgs { Message = "No fill" });
        });
        protected void Open(bool closes)
        {
            if (!loaded || m_Destroyed) return;
            OnAdOpening?.Invoke(this, EventArgs.Empty);
            if (closes) PlayerLoop.CallLater(MobileAds.adLength, () => OnAdClosed?.Invoke(this, EventArgs.Empty));
        }
        public void Destroy() { m_Destroyed = true; loaded = false; }
    }

    public class BannerView : AdBase
    {
        public bool visible { get; private set; }
        /// <summary>
        /// Size and position are ignored in this stub, unlike the real SDK, which places and sizes
        /// the banner by them.
        /// </summary>
        public BannerView(string adUnitId, AdSize size, AdPosition position) : base(adUnitId) { }
        public void Show() { visible = loaded; Open(false); }
        public void Hide() => visible = false;
    }

    public class InterstitialAd : AdBase
    {
        public InterstitialAd(string adUnitId) : base(adUnitId) { }
        public void Show() => Open(true);
    }
}

public class AdFinishedEventArgs : EventArgs
{
    public bool IsCompletedView { get; set; }
}

public static class Vungle
{
    /// <summary>For tests only: whether placements load an ad.</summary>
    public static bool fill;
    /// <summary>For tests only: whether the player watches a video to the end.</summary>
    public static bool watchToEnd = true;
    public static float adLength = 1f;
    /// <summary>
    /// A fixed text in this stub; the real plugin reports its SDK version.
    /// </summary>
    public static string VersionInfo => "stand-in";
    public static event Action onInitializeEvent;
    public static event Action<string> onAdStartedEvent, onLogEvent;
    public static event Action<string, AdFinishedEventArgs> onAdFinishedEvent;
    public static event Action<string, bool> adPlayableEvent;
    static readonly HashSet<string> s_Loaded = new HashSet<string>();
    static Vungle()
    {
        PlayerLoop.s_OnReset += () =>
        {
            fill = false; watchToEnd = true; s_Loaded.Clear();
            onInitializeEvent = null; onAdStartedEvent = onLogEvent = null; onAdFinishedEvent = null; adPlayableEvent = null;
        };
    }

    public static void init(string appId, string[] placements) => PlayerLoop.CallLater(0.1f, () => onInitializeEvent?.Invoke());
    public static void loadAd(string placementId) => PlayerLoop.CallLater(0.1f, () =>
    {
        if (fill) s_Loaded.Add(placementId);
        adPlayableEvent?.Invoke(placementId, fill);
    });
    public static void playAd(string placementId) => playAd(null, placementId);
    /// <summary>
    /// The options are ignored here, whereas the real plugin applies them to the playback.
    /// </summary>
    public static void playAd(Dictionary<string, object> options, string placementId)
    {
        if (!s_Loaded.Remove(placementId)) return;
        onAdStartedEvent?.Invoke(placementId);
        bool completed = watchToEnd;
        PlayerLoop.CallLater(adLength, () => onAdFinishedEvent?.Invoke(placementId, new AdFinishedEventArgs { IsCompletedView = completed }));
    }
}

namespace ChartboostSDK
{
    public class CBLocation
    {
        readonly string m_Name;
        CBLocation(string name) { m_Name = name; }
        public static readonly CBLocation Default = new CBLocation("Default");
        public override string ToString() => m_Name;
    }

    public enum CBImpressionError { Internal, NoAdFound }

    public static class Chartboost
    {
        /// <summary>For tests only: whether interstitials are cached.</summary>
        public static bool fill;
        public static float adLength = 1f;
        public static event Action<bool> didInitialize;
        public static event Action<CBLocation, CBImpressionError> didFailToLoadInterstitial;
        public static event Action<CBLocation> didDismissInterstitial, didCloseInterstitial, didClickInterstitial, didCacheInterstitial;
        public static event Func<CBLocation, bool> shouldDisplayInterstitial;
        static bool s_AutoCache, s_Cached;
        static Chartboost()
        {
            PlayerLoop.s_OnReset += () =>
            {
                fill = s_AutoCache = s_Cached = false;
                didInitialize = null; didFailToLoadInterstitial = null; shouldDisplayInterstitial = null;
                didDismissInterstitial = didCloseInterstitial = didClickInterstitial = didCacheInterstitial = null;
            };
        }

        public static void CreateWithAppId(string appId, string appSignature) => PlayerLoop.CallLater(0.1f, () => didInitialize?.Invoke(true));
        public static void setAutoCacheAds(bool autoCache) => s_AutoCache = autoCache;
        public static void cacheInterstitial(CBLocation location) => PlayerLoop.CallLater(0.1f, () =>
        {
            s_Cached = fill;
            if (fill) didCacheInterstitial?.Invoke(location);
            else didFailToLoadInterstitial?.Invoke(location, CBImpressionError.NoAdFound);
        });
        public static void showInterstitial(CBLocation location)
        {
            if (!s_Cached) return;
            s_Cached = false;
            if (shouldDisplayInterstitial != null && !shouldDisplayInterstitial(location)) return;
            PlayerLoop.CallLater(adLength, () =>
            {
                didCloseInterstitial?.Invoke(location);
                didDismissInterstitial?.Invoke(location);
                if (s_AutoCache) cacheInterstitial(location);
            });
        }
    }
}
