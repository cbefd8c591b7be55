/*
 * Pop-up that shows a background sprite while playing music. It can capture that background as a
 * JPEG, save it to the photo library after a permission request, and share the saved file.
 * ShowMenu creates the pop-up and sets bgUrl; Start adds that path to the preload list and OnStart
 * assigns the loaded sprite. Opening dispatches popup and pause events, and OnClickClose
 * dispatches resume. The share buttons need m_tempPath, which only ScreenShot sets, so they do
 * nothing until a capture exists. Save and share result alerts are hooked up only on Android and
 * iOS.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using UnityEngine.UI;
using System.IO;
using System.Collections.Generic;
using UnityEngine.Events;

public class MenuPopup : BasePopUp
{
	public GameObject bg;
	[HideInInspector]
	public string bgUrl;
	[HideInInspector]
	public string sound;
	public ScreenCaptureRect screenCaptureRect;

	public UnityEvent OnClickDownloadEvent;

	/// <summary>
	/// Holds the JPEG bytes of the last capture; the permission callback reads them when it runs.
	/// </summary>
	private byte[] m_bytes;
	private string m_tempPath;
	private Rect m_rect;
	private GameObject m_camereZone;

	/// <summary>
	/// bgUrl must already be set here. The array is copied into a list so the background can be
	/// appended to the existing preload entries.
	/// </summary>
	protected override IEnumerator Start ()
	{
		List<BasePageManager.Asset> assets = new List<BasePageManager.Asset> (preLoadTextures);

		BasePageManager.Asset asset = new BasePageManager.Asset ();
		asset.path = bgUrl;
		asset.folder = BasePageManager.AssetPath.Resources;
		asset.type = BasePageManager.AssetType.Sprite;
		assets.Add (asset);
		preLoadTextures = assets.ToArray ();

		Messenger.DispatchEvent ("event_popup");
		Messenger.DispatchEvent (Director.EVENT_PAUSE);
		return base.Start ();
	}

	protected override void OnStart ()
	{
		// If the sprite did not load, bg keeps whatever sprite it already had.
		if (loadedSprite.ContainsKey (bgUrl)) {
			bg.GetComponent<SpriteRenderer> ().sprite = loadedSprite [bgUrl];
		}

		base.OnStart ();
	}

	protected override void OnShow ()
	{
		base.OnShow ();
		AudioManager.Instance.PlayMusic (sound, 1, false, false);
	}

	public static MenuPopup ShowMenu(string bgurl){
		MenuPopup result = BasePopUp.Show<MenuPopup> ("MenuPopup", null);
		// Relies on Start running after this assignment, since Start reads bgUrl to preload it.
		result.bgUrl = bgurl;
		return result;
	}

	public override void Close ()
	{
		// Drops any pending delayed call to Close before closing, then stops this pop-up's music.
		CancelInvoke ("Close");
		base.Close ();
		AudioManager.Instance.StopMusicByPath (sound);
	}

	void OnEnable ()
	{
		// Subscribes only on mobile; OnDisable undoes it under the same condition.
		if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer) {
			PluginManager.Instance.OnImageSaveFailed += OnImageSaveFailed;
			PluginManager.Instance.OnShareDidFailed += OnShareDidFailed;
			PluginManager.Instance.OnShareDidSuccessed += OnShareDidSuccessed;
			PluginManager.Instance.OnImageSaveSuccessed += OnImageSaveSuccessed;
		}
	}

	void OnDisable ()
	{
		if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer) {
			PluginManager.Instance.OnImageSaveFailed -= OnImageSaveFailed;
			PluginManager.Instance.OnShareDidFailed -= OnShareDidFailed;
			PluginManager.Instance.OnImageSaveSuccessed -= OnImageSaveSuccessed;
			PluginManager.Instance.OnShareDidSuccessed -= OnShareDidSuccessed;
		}
	}

	void OnShareDidSuccessed ()
	{
		PluginManager.Instance.internalSDk.popAlertDialog ("Successefully shared.");
	}

	void OnShareDidFailed ()
	{
		PluginManager.Instance.internalSDk.popAlertDialog ("Fail to share. Please check your setting.");
	}

	void OnImageSaveFailed ()
	{
		PluginManager.Instance.internalSDk.popAlertDialog ("Fail to save. This app does not have the access to your photos or videos.");
	}

	void OnImageSaveSuccessed ()
	{
		PluginManager.Instance.internalSDk.popAlertDialog ("Saved succesfully.");
	}
	
	Texture2D Capture ()
	{
		
		// Reads the current render target over m_rect into an RGB24 texture, so m_rect must be set
		// first.
		Texture2D tex = new Texture2D ((int)m_rect.width, (int)m_rect.height, TextureFormat.RGB24, false);
		tex.ReadPixels (m_rect, 0, 0, false); 
		tex.Apply (); 
		return tex;
	}
	
	public void OnClickClose ()
	{
		if (!this.enabled)
			return;
		AudioManager.Instance.PlaySoundEffect ("UI/button_common", 1f, 0f);
		AudioManager.Instance.PlaySoundEffect ("UI/pop_up_close", 1f, 0f);
		// Disabling makes every later click handler return early.
		this.enabled = false;
		AudioManager.Instance.StopMusicByPath (sound);
		container.DOScale (0f, 0.5f).SetEase (Ease.InBack);
		// Resume and destroy happen when the mask fade ends: 0.4 s delay plus 0.25 s, about 0.65 s
		// after the click.
		mask.DOFade (0f, 0.25f).SetDelay (0.4f).OnComplete (() => {
			Messenger.DispatchEvent(Director.EVENT_RESUME);
			Destroy (gameObject);
		});
	}

	/// <summary>
	/// Captures only bg, then flashes a full-screen Image that fades out over 0.75 s after 0.25 s.
	/// It then encodes the capture as JPEG at quality 90 and writes the file. The gallery save
	/// happens only in the permission callback.
	/// </summary>
	IEnumerator ScreenShot ()
	{
		m_rect = new Rect (0, 0, Screen.width, Screen.height);

		screenCaptureRect.ClearAllCaptureTarget ();
		screenCaptureRect.AddCaptureTarget (bg.transform);
		Texture2D texture = screenCaptureRect.Capture ();

		yield return new WaitForEndOfFrame ();

		transform.localScale = Vector3.one;

		GameObject go = new GameObject ("__temp");
		Image mask = go.AddComponent<Image> ();
		mask.rectTransform.sizeDelta = new Vector2(2048, 2048);
		go.transform.SetParent (GameObject.FindGameObjectWithTag ("Canvas").transform);
		go.transform.localScale = Vector3.one;
		go.transform.localPosition = Vector3.zero;
		mask.DOFade (0, 0.75f).SetDelay (0.25f).OnComplete (() => {
			Destroy (go);
		});

		yield return new WaitForSeconds (0.1f);

		yield return new WaitForSeconds (0.1f);
		m_bytes = texture.EncodeToJPG(90);
		m_tempPath = SaveToLocal ();

		yield return new WaitForSeconds (0.1f);
		PluginManager.Instance.OnPermissionAction = (bool value) => {
			Debug.Log ("=====> OnPermissionAction");
			if (value) {
				// Uses m_bytes as they are when permission is answered, so a newer capture would
				// be the one saved.
				PluginManager.Instance.sharePlugin.SaveImage ("Ice Lolly Shop", m_bytes, m_bytes.Length);
			} else {
				if (Application.platform == RuntimePlatform.Android) {
					OnImageSaveFailed ();
				} else {
					OnImageSaveFailed ();
				}
				
			}
		};
		PluginManager.Instance.RequestPermission ();

		Debug.Log ("=====> RequestPermission");
	}

	public void OnClickDown ()
	{
		AudioManager.Instance.PlaySoundEffect ("UI/button_camera", 1f, 0f);
		OnClickDownloadEvent.Invoke ();

		StartCoroutine (ScreenShot ());
	}

	public void OnClickFB ()
	{
		if (!this.enabled)
			return;
		if (string.IsNullOrEmpty (m_tempPath))
			return;
		PluginManager.Instance.sharePlugin.ShareToFacebook (string.Empty, m_tempPath);
	}

	public void OnClickTwitter ()
	{
		if (!this.enabled)
			return;
		if (string.IsNullOrEmpty (m_tempPath))
			return;

		string url = string.Empty;
		// The download link is appended only when it is non-empty.
		if(!string.IsNullOrEmpty(UnlockManager.downloadLink)) url+=UnlockManager.downloadLink;

		PluginManager.Instance.sharePlugin.ShareToTwitter ( "content "+url, m_tempPath);
	}

	public void OnClickEmail ()
	{
		if (!this.enabled)
			return;
		if (string.IsNullOrEmpty (m_tempPath))
			return;
		
		string url = string.Empty;
		if(!string.IsNullOrEmpty(UnlockManager.downloadLink)) url+=UnlockManager.downloadLink;

		PluginManager.Instance.sharePlugin.ShareToEmail ("title", " content "+url, m_tempPath);
	}


	/// <summary>
	/// In the editor the file goes to the project folder: for "/proj/Assets" the path becomes
	/// "/proj/" plus "/screenshot.jpg". Elsewhere it goes to persistentDataPath. Each capture
	/// overwrites the same file, and null is returned when there are no bytes.
	/// </summary>
	string SaveToLocal ()
	{
		if (m_bytes != null && m_bytes.Length > 0) {
			if (Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.WindowsEditor) {
				string tempPath = Application.dataPath.Substring (0, Application.dataPath.Length - "Assets".Length) + "/screenshot.jpg";
				File.WriteAllBytes (tempPath, m_bytes);
				return tempPath;
			} else {
				string tempPath = Application.persistentDataPath + "/screenshot.jpg";
				File.WriteAllBytes (tempPath, m_bytes);
				return tempPath;
			}
		}
		return null;
	}

	protected override void OnDestroy ()
	{
		// Releases the JPEG bytes before the base cleanup.
		m_bytes = null;
		base.OnDestroy ();
	}
}
