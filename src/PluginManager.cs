using System;
using UnityEngine;
using StorySdk;

/// <summary>
/// The game's side of the native plugins: the store, the ads ids, sharing and dialogs. It turns the
/// plugins' answers into the events the popups listen to, and passes AdsManager's ad events on.
/// </summary>
public class PluginManager
{
    private static PluginManager m_instance;
    public static PluginManager Instance
    {
        get
        {
            if (m_instance == null)
            {
                m_instance = new PluginManager();
            }
            return m_instance;
        }
    }

    /// <summary>
    /// Whether the device is online; the store and video buttons check it first.
    /// </summary>
    public static bool netAvailable = true;

    public IapPlugin iapPlugin = new IapPlugin();
    public AdsPlugin adsPlugin = new AdsPlugin();
    public SharePlugin sharePlugin = new SharePlugin();
    public InternalSdk internalSDk = new InternalSdk();

    public event Action<string> OnPurchaseSuccessEvent;
    public event Action<string> OnPurchaseFailedEvent;
    public event Action<string> OnPurchaseCancelledEvent;
    public event Action<string> OnRestoreFailedEvent;
    public event Action<string[]> OnRestoreQuerySuccessEvent;
    public event Action OnStartIapEvent;
    public event Action OnEndIapEvent;
    public event Action OnProductsNotReadyEvent;

    public event Action<string, int, bool> OnAdsRewardHandler;
    public event Action<AdType> OnAdsRemoveHandler;

    public event Action OnImageSaveFailed;
    public event Action OnImageSaveSuccessed;
    public event Action OnShareDidFailed;
    public event Action OnShareDidSuccessed;

    public Action<bool> OnPermissionAction;

    PluginManager()
    {
        iapPlugin.PurchaseStarted += () => { if (OnStartIapEvent != null) OnStartIapEvent(); };
        iapPlugin.PurchaseEnded += () => { if (OnEndIapEvent != null) OnEndIapEvent(); };
        iapPlugin.PurchaseSucceeded += id => { if (OnPurchaseSuccessEvent != null) OnPurchaseSuccessEvent(id); };
        iapPlugin.PurchaseCancelled += id => { if (OnPurchaseCancelledEvent != null) OnPurchaseCancelledEvent(id); };
        iapPlugin.RestoreQueried += ids => { if (OnRestoreQuerySuccessEvent != null) OnRestoreQuerySuccessEvent(ids); };

        sharePlugin.ImageSaved += () => { if (OnImageSaveSuccessed != null) OnImageSaveSuccessed(); };
        sharePlugin.ImageSaveFailed += () => { if (OnImageSaveFailed != null) OnImageSaveFailed(); };
        sharePlugin.ShareSucceeded += () => { if (OnShareDidSuccessed != null) OnShareDidSuccessed(); };
        sharePlugin.ShareFailed += () => { if (OnShareDidFailed != null) OnShareDidFailed(); };
        sharePlugin.PermissionAnswered += granted => { if (OnPermissionAction != null) OnPermissionAction(granted); };
    }

    /// <summary>
    /// Ads removed by purchase, kept across runs under the no-ads product id.
    /// </summary>
    public bool IsAdRemovedByIAP
    {
        get { return PlayerPrefs.GetInt(UnlockManager.no_ads, 0) == 1; }
        set
        {
            PlayerPrefs.SetInt(UnlockManager.no_ads, value ? 1 : 0);
            PlayerPrefs.Save();
        }
    }

    public void QuitGame()
    {
        Application.Quit();
    }

    /// <summary>
    /// Asks for the photo album permission; the answer comes through OnPermissionAction.
    /// </summary>
    public void RequestPermission()
    {
        sharePlugin.RequestPermission();
    }

    /// <summary>
    /// Shows the rewarded video, or the cross-promotion ad when no video is ready. Says whether
    /// either was shown.
    /// </summary>
    public bool ShowRewardAdOrShowCrossIfRewardNotReady()
    {
        return AdsManager.Instance.ShowAds(AdType.REWARDED_VIDEO) || AdsManager.Instance.ShowAds(AdType.CROSSPROM);
    }

    #region Ads callbacks
    public void OnAdsLoaded(AdType type)
    {
        Debug.Log("PluginManager--->ads loaded: " + type);
    }

    public void OnAdsFailed(AdType type)
    {
        Debug.Log("PluginManager--->ads failed: " + type);
    }

    public void OnAdsExpanded(AdType type)
    {
        Debug.Log("PluginManager--->ads shown: " + type);
    }

    public void OnAdsCollapsed(AdType type)
    {
        if (OnAdsRemoveHandler != null)
        {
            OnAdsRemoveHandler(type);
        }
    }

    /// <summary>
    /// The video ended; completed tells whether it was watched to the end.
    /// </summary>
    public void OnRewarded(bool completed)
    {
        if (OnAdsRewardHandler != null)
        {
            OnAdsRewardHandler("video", 1, completed);
        }
    }
    #endregion
}
