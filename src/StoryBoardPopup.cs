/*
 * Story card popup. ShowStoyBoard sets two image urls, a sound and a duration. Start adds both
 * images to the base preload list and OnStart assigns them. OnShow plays the sound and schedules
 * Close after soundTime seconds.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Collections;
public class StoryBoardPopup : BasePopUp
{
	public RawImage bg;
	public RawImage txtInfo;

	[HideInInspector]
	public string bgUrl;
	[HideInInspector]
	public string txtInfoUrl;
	[HideInInspector]
	public string sound;
	[HideInInspector]
	public float soundTime;

	protected override IEnumerator Start ()
	{
		// Copies the existing list so the base class's own textures stay, then appends both urls.
		List<BasePageManager.Asset> files = new List<BasePageManager.Asset>(preLoadTextures);

		BasePageManager.Asset file = new BasePageManager.Asset();
		file.path = bgUrl;
		file.type = BasePageManager.AssetType.Texture2D;
		files.Add(file);

		file = new BasePageManager.Asset();
		file.path = txtInfoUrl;
		file.type = BasePageManager.AssetType.Texture2D;
		files.Add(file);

		preLoadTextures = files.ToArray ();
		return base.Start ();
	}

	protected override void OnStart ()
	{
		if (loadedTexture2D.ContainsKey (bgUrl)) {
			bg.texture = loadedTexture2D[bgUrl];
		} else {
			// The background falls back to a StreamingAssets load if the preload lacks it; txtInfo
			// has no such fallback.
			StartCoroutine (SpriteLoader.LoadTexture (SpriteLoader.ResourceType.StreamingAssets, bgUrl, (tex =>
			{
				bg.texture = tex;
			})));
		}
		if (loadedTexture2D.ContainsKey (txtInfoUrl)) {
			txtInfo.texture = loadedTexture2D[txtInfoUrl];
		}
		base.OnStart ();
	}

	protected override void OnShow ()
	{
		base.OnShow ();
		AudioManager.Instance.PlayMusic (sound,1f,false,false);
		Invoke ("Close", soundTime);
	}

	public static StoryBoardPopup ShowStoyBoard(string bgurl, string txtInfoUrl, string sounds, float soundTime)
	{
		var popup = Show<StoryBoardPopup>("StoryBoardPopup");
		popup.bgUrl = bgurl;
		popup.txtInfoUrl = txtInfoUrl;
		popup.sound = sounds;
		popup.soundTime = soundTime;

		return popup;
	}

	public override void Close()
	{
		// Cancels the timed Close so that closing by hand does not run Close a second time, then
		// stops this card's sound.
		CancelInvoke ("Close");
		base.Close ();
		AudioManager.Instance.StopMusicByPath (sound);
	}
}
