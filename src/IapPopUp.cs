/*
 * Shop pop-up that sells four in-app unlocks (full version, all levels, all content and no ads).
 * It also offers a restore button and a rewarded-video unlock, and it greys out whatever is
 * already owned. On start it subscribes to PluginManager's purchase and restore events and
 * refreshes its buttons. Each click handler checks, in order: the editor, what is already owned,
 * then network access. Only after those checks does it ask the iap plugin to buy or restore.
 * Results come back through the event handlers. These map product ids onto the Unlock methods,
 * which save the unlock, broadcast Messenger events, refresh the buttons and may close the pop-up.
 */
using UnityEngine;
using UnityEngine.UI;
using StorySdk;
using DG.Tweening;

public class IapPopUp : BasePopUp
{
	/// <summary>
	/// Decides what happens after an unlock. With All the shop stays open so other items can still
	/// be bought. Any other value makes UnlockedFullVersion, UnlockAllContent and UnlockAllLevel
	/// close it, but UnlockNoAds never closes it.
	/// </summary>
	public enum IapShopType{
		All,
		Full_Level,
		Full_Decora,
	}
	/// <summary>
	/// Set in Awake, so it refers to the most recently awoken pop-up.
	/// </summary>
	public static IapPopUp Instance;

	public IapShopType shopType = IapShopType.All;

	public Button btnFullVersion;
	public Button btnAllLevel;
	public Button btnAllContent;
	public Button btnNoAds;

	public Button btnRestore;

	public Button btnVideo;

	public Image bg;
	public Image bottomImg;
	public Image centerImg;
	public Image topImg;
	public Image miniMainShop;
	public Image miniLvAndDecoa;
	public Image miniPartTitle;

	/// <summary>
	/// Both are filled by SetVideoUnlockCallback. OnClickVideo ignores clicks while the id is null
	/// or empty, and callBack runs once after a completed rewarded video.
	/// </summary>
	string m_videoId;
	System.Action callBack;

	private string m_Alert = "The rewarding ads is not avaliable, please check your network settings & try again later.";

	void Awake ()
	{
		Instance = this;
	}

	protected override void OnStart ()
	{
		base.OnStart ();
		AddIapListener ();
		InitBtns ();
	}

	/// <summary>
	/// Only disables and greys buttons and never re-enables them. Owning the full version greys
	/// every button, because each check ORs in allUnlocked.
	/// </summary>
	private void InitBtns(){
		bool allUnlocked = UnlockManager.instance.GetUnlockFullVersion();
		if (allUnlocked) {
			btnFullVersion.enabled = false;
			btnFullVersion.GetComponent<Image> ().color = Color.gray;
			btnFullVersion.transform.DOKill ();
		}

		if(allUnlocked || UnlockManager.instance. GetUnlockAllLevel()) {
			btnAllLevel.enabled = false;
			btnAllLevel.GetComponent<Image>().color = Color.gray;
		}

		if(allUnlocked || UnlockManager.instance.GetUnlockAllContent())
		{
			btnAllContent.enabled = false;
			btnAllContent.GetComponent<Image> ().color = Color.gray;
		}
		if(allUnlocked || PluginManager.Instance.IsAdRemovedByIAP)
		{
			btnNoAds.enabled = false;
			btnNoAds.GetComponent<Image>().color = Color.gray;
		}
	}

	/// <summary>
	/// Applies the unlock directly, without any store call.
	/// </summary>
	public void OnClickForceUnlock()
	{
		UnlockedFullVersion ();
	}

	public void OnClickForceUnlockLevel()
	{
		UnlockAllLevel ();
	}
	/// <summary>
	/// iap purchase
	/// </summary>
	public void OnClickGetFullVersion()
	{
		// Clicks are ignored while the component is disabled; every click handler here repeats
		// this check.
		if (!this.enabled)
			return;
		// In the editor the store is skipped and the unlock is applied at once.
		if(Application.isEditor)
		{
			UnlockedFullVersion ();
			return;
		}
		// The full version covers every item, so owners get an alert instead of a purchase.
		if (UnlockManager.instance.GetUnlockFullVersion ()) {
			PluginManager.Instance.internalSDk.popAlertDialog ("You've already purchased all items.");
			return;
		}
		if (PluginManager.netAvailable)
		{
			// This only starts the purchase; the unlock happens later in OnPurchaseSuccess.
			PluginManager.Instance.iapPlugin.PurchaseById (UnlockManager.full_version, SkuType.InApp);
		}else
		{
			PluginManager.Instance.internalSDk.popAlertDialog("Network is NOT available.");
		}
	}

	public void OnClickGetAllContent()
	{
		if (!this.enabled)
			return;
		if(Application.isEditor)
		{
			UnlockAllContent ();
			return;
		}
		// The full version is checked before this item, so a full-version owner sees the "all
		// items" alert rather than the single-item one.
		if (UnlockManager.instance.GetUnlockFullVersion ())
		{
			PluginManager.Instance.internalSDk.popAlertDialog ("You've already purchased all items.");
			return;
		}
		if (UnlockManager.instance.GetUnlockAllContent ())
		{
			PluginManager.Instance.internalSDk.popAlertDialog("You've already purchased this item.");
			return;
		}
		if (PluginManager.netAvailable)
		{
			PluginManager.Instance.iapPlugin.PurchaseById (UnlockManager.all_content, SkuType.InApp);
		}else
		{
			PluginManager.Instance.internalSDk.popAlertDialog("Network is NOT available.");
		}
	}

	public void OnClickGetAllLevel()
	{
		if (!this.enabled)
			return;
		if(Application.isEditor)
		{
			UnlockAllLevel ();
			return;
		}
		if (UnlockManager.instance.GetUnlockFullVersion ()) {
			PluginManager.Instance.internalSDk.popAlertDialog ("You've already purchased all items.");
			return;
		}
		if(UnlockManager.instance.GetUnlockAllLevel())
		{
			PluginManager.Instance.internalSDk.popAlertDialog("You've already purchased this item.");
			return;
		}
		if (PluginManager.netAvailable)
		{
			PluginManager.Instance.iapPlugin.PurchaseById (UnlockManager.all_level, SkuType.InApp);
		}else
		{
			PluginManager.Instance.internalSDk.popAlertDialog("Network is NOT available.");
		}
	}

	public void OnClickGetNoAds()
	{
		if (!this.enabled)
			return;
		if(Application.isEditor)
		{
			UnlockNoAds ();
			return;
		}
		if (UnlockManager.instance.GetUnlockFullVersion()) {
			PluginManager.Instance.internalSDk.popAlertDialog ("You've already purchased all items.");
			return;
		}
		if(PluginManager.Instance.IsAdRemovedByIAP)
		{
			PluginManager.Instance.internalSDk.popAlertDialog("You've already purchased this item.");
			return;
		}
		if (PluginManager.netAvailable)
		{
			PluginManager.Instance.iapPlugin.PurchaseById (UnlockManager.no_ads, SkuType.InApp);
		}else
		{
			PluginManager.Instance.internalSDk.popAlertDialog("Network is NOT available.");
		}
	}

	/// <summary>
	/// Restored products arrive later through OnRestoreQuerySuccess.
	/// </summary>
	public void OnClickRestore()
	{
		if (!this.enabled)
			return;
		if (UnlockManager.instance.GetUnlockFullVersion ()) {
			PluginManager.Instance.internalSDk.popAlertDialog ("You've already purchased all items.");
			return;
		}
		if (PluginManager.netAvailable)
		{
			PluginManager.Instance.iapPlugin.RestoreAllPurchases();
		}else
		{
			PluginManager.Instance.internalSDk.popAlertDialog("Network is NOT available.");
		}
	}

	/// <summary>
	/// Must be called before OnClickVideo, otherwise that click does nothing.
	/// </summary>
	public void SetVideoUnlockCallback(string id,System.Action callBack){
		this.callBack = callBack;
		this.m_videoId = id;
	}

	public void OnClickVideo(){
		if (!this.enabled)
			return;
		if (string.IsNullOrEmpty (m_videoId))
			return;
		if(Application.isEditor)
		{
			OnUnlocked ();
			return;
		}
		if (PluginManager.netAvailable)
		{
			// Listeners are added only when an ad was actually shown. They are removed by
			// whichever comes first: the reward, or the rewarded video being removed.
			bool show = PluginManager.Instance.ShowRewardAdOrShowCrossIfRewardNotReady();
			if(show)
			{
				PluginManager.Instance.OnAdsRewardHandler += OnAdsRewardHandler;
				PluginManager.Instance.OnAdsRemoveHandler += OnAdsRemovedHandler;
			}
			
		}
		else
		{
			PluginManager.Instance.internalSDk.popAlertDialog(m_Alert);
		}
	}

	/// <summary>
	/// Unsubscribes before unlocking so one reward is handled once. An incomplete view only
	/// unsubscribes.
	/// </summary>
	private void OnAdsRewardHandler(string itemName, int amount, bool completed)
	{
		RemoveAllVideoListeners();
		if (completed)
		{
			OnUnlocked();
		}
	}
	
	private void OnAdsRemovedHandler(AdType adType)
	{
		// Removal of other ad types leaves the subscription in place.
		if (adType == AdType.RewardedVideo)
		{
			RemoveAllVideoListeners();
		}
	}

	private void RemoveAllVideoListeners()
	{
		PluginManager.Instance.OnAdsRewardHandler -= OnAdsRewardHandler;
		PluginManager.Instance.OnAdsRemoveHandler -= OnAdsRemovedHandler;
	}

	/// <summary>
	/// The destroy-and-callback listener is added before Close is called. Clearing callBack
	/// afterwards keeps it from running twice.
	/// </summary>
	private void OnUnlocked(){
		onCloseEvent.AddListener (() => {
			Destroy (gameObject);
			if(callBack!=null)
				callBack.Invoke();
			callBack = null;
		});
		Close ();
	}

	public void OnClickStore(){
		if (!this.enabled)
			return;
		// After closing, this pop-up is destroyed and replaced by a new IapPopUp instance.
		onCloseEvent.AddListener (() => {
			Destroy (gameObject);
			IapPopUp.Show<IapPopUp>("IapPopUp", null);
		});
		Close ();
	}

	//--------------------------------------------------------------------------
	// iap listener
	private void AddIapListener () { 
		// Each subscription here has a matching removal in RemoveIapListener; a new event needs
		// both.
		PluginManager.Instance.OnPurchaseSuccessEvent += OnPurchaseSuccess;
		PluginManager.Instance.OnPurchaseFailedEvent += OnPurchaseFailed; 
		PluginManager.Instance.OnRestoreFailedEvent += OnRestoreFailed; 
		PluginManager.Instance.OnRestoreQuerySuccessEvent += OnRestoreQuerySuccess; 
		PluginManager.Instance.OnPurchaseCancelledEvent += OnPurchaseCancelled; 
		PluginManager.Instance.OnStartIapEvent += OnProductRequestBegin; 
		PluginManager.Instance.OnEndIapEvent += OnProductRequestEnd; 
		PluginManager.Instance.OnProductsNotReadyEvent += OnProductsNotReady; 
	}
	private void RemoveIapListener () { 
		PluginManager.Instance.OnPurchaseSuccessEvent -= OnPurchaseSuccess;
		PluginManager.Instance.OnPurchaseFailedEvent -= OnPurchaseFailed;
		PluginManager.Instance.OnRestoreFailedEvent -= OnRestoreFailed;
		PluginManager.Instance.OnRestoreQuerySuccessEvent -= OnRestoreQuerySuccess;
		PluginManager.Instance.OnPurchaseCancelledEvent -= OnPurchaseCancelled;
		PluginManager.Instance.OnStartIapEvent -= OnProductRequestBegin;
		PluginManager.Instance.OnEndIapEvent -= OnProductRequestEnd;
		PluginManager.Instance.OnProductsNotReadyEvent -= OnProductsNotReady;
	}
	
	/// <summary>
	/// Ids other than the four known products are ignored.
	/// </summary>
	private void OnPurchaseSuccess (string iapId) {
		if(iapId.Equals(UnlockManager.full_version))
		{
			UnlockedFullVersion();
		}
		else if(iapId.Equals(UnlockManager.all_content))
		{
			UnlockAllContent();
		}
		else if(iapId.Equals(UnlockManager.all_level))
		{
			UnlockAllLevel();
		}
		else if(iapId.Equals(UnlockManager.no_ads))
		{
			UnlockNoAds();
		}
	}
	
	/// <summary>
	/// Failures, cancellations, failed restores and products not being ready are subscribed to but
	/// have no effect.
	/// </summary>
	private void OnPurchaseFailed (string iapId) {
	}
	private void OnPurchaseCancelled (string iapId) {
	}
	
	private void OnRestoreFailed (string iapId) {
	}
	/// <summary>
	/// The loop stops at the full version because it covers everything else. For example, ids
	/// [all_level, full_version, no_ads] run UnlockAllLevel, then UnlockedFullVersion, and stop.
	/// no_ads is never reached, but the full version has already set IsAdRemovedByIAP.
	/// </summary>
	private void OnRestoreQuerySuccess (string[] iapIds) {
		if(iapIds!=null && iapIds.Length>0)
		{
			for(int i =0 ;i <iapIds.Length;i++)
			{
				string iapId = iapIds[i];
				if(iapId.Equals(UnlockManager.full_version))
				{
					UnlockedFullVersion();
					break;
				}
				else if(iapId.Equals(UnlockManager.all_content))
				{
					UnlockAllContent();
				}
				else if(iapId.Equals(UnlockManager.all_level))
				{
					UnlockAllLevel();
				}
				else if(iapId.Equals(UnlockManager.no_ads))
				{
					UnlockNoAds();
				}
				
			}
		}
	}
	
	private void OnProductRequestBegin () {
		// Shown when a store request starts; it is removed with a 0.5 argument when the request
		// ends.
		BlockLayer.Show ("BlockLayer");
	}
	private void OnProductRequestEnd () {
		BlockLayer.Remove (0.5f);
	}
	private void OnProductsNotReady () {

	}

	private void UnlockedFullVersion(){
		// The guard skips the save and events when the full version is already owned, but the
		// buttons are still refreshed. Both content and level events are sent so listeners for
		// either one react.
		if(!UnlockManager.instance.GetUnlockFullVersion ())
		{
			UnlockManager.instance.SaveUnlockFullVersion();
			PluginManager.Instance.IsAdRemovedByIAP = true;
			Messenger.DispatchEvent("event_unlock_content");
			Messenger.DispatchEvent("event_unlock_level");
			
		}
		InitBtns();
		if(shopType!=IapShopType.All)
		{
			Close ();
		}
	}

	private void UnlockAllContent(){
		// Saves and broadcasts only the first time; the button refresh and the possible close
		// happen on every call.
		if(!UnlockManager.instance.GetUnlockAllContent ())
		{
			UnlockManager.instance.SaveUnlockAllContent();
			Messenger.DispatchEvent("event_unlock_content");
			
		}
		InitBtns();
		if(shopType!=IapShopType.All)
		{
			Close ();
		}
	}
	private void UnlockAllLevel(){
		if(!UnlockManager.instance.GetUnlockAllLevel ())
		{
			UnlockManager.instance.SaveUnlockAllLevel();
			Messenger.DispatchEvent("event_unlock_level");
		}
		InitBtns();
		if(shopType!=IapShopType.All)
		{
			Close ();
		}
	}
	private void UnlockNoAds (){
		// Sets the flag without checking ownership and never closes the pop-up, whatever shopType
		// is.
		PluginManager.Instance.IsAdRemovedByIAP = true;
		InitBtns();
	}

	protected override void OnDestroy ()
	{        
		base.OnDestroy ();
		// Unsubscribes from every event this pop-up used. Removing video listeners that were never
		// added is a no-op for C# events.
		RemoveIapListener ();
		RemoveAllVideoListeners ();
	}
}
