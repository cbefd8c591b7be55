/*
 * Plays a narrated summary: an intro animation, then one voice clip and one typed line for each
 * entry of displayStrings. Awake caches children by path, puts them in a hidden start state and
 * routes the skip button to Skip. StartDisplay fades in the backgrounds, grows the text box,
 * starts StartText and pops in the skip button. StartText raises OnFinished after the last entry.
 * Skip stops both coroutines and the audio, raises OnSkiped and clears both events.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System;

public class SummaryDisplayUI : MonoBehaviour {
	public string startSoundPath;
	public string soundPath;
	public string typeSoundPath;

	[HideInInspector]
	public Transform _maskImage;
	[HideInInspector]
	public Image _BGImage;
	[HideInInspector]
	public Image _nextBgImage;
	[HideInInspector]
	public Image _textBgImage;
	[HideInInspector]
	public Text _nextText;
	[HideInInspector]
	public Image _btnSkip;
	[HideInInspector]
	public RectTransform _displayParent;
	private int soundIndex;
	private string _currentSoundName;

	public List<string> displayStrings = new List<string>();
	public event Action OnFinished;
	public event Action OnSkiped;
	void Awake(){
		_maskImage = transform.Find ("Mask");
		_BGImage = transform.Find ("BG").GetComponent<Image> ();
		_nextBgImage = transform.Find ("FrontBG").GetComponent<Image> ();
		_nextText = _BGImage.GetComponentInChildren<Text> ();
		_btnSkip = transform.Find ("SkipNextBtn").GetComponent<Image> ();
		_textBgImage = transform.Find ("BG/TextBG").GetComponent<Image> ();
		_textBgImage.rectTransform.DOSizeDelta (Vector2.zero, 0);
		_displayParent = transform.Find ("BG/DisplayMask/Display").GetComponent<RectTransform>();

		_nextBgImage.color = Color.clear;
		_BGImage.color = Color.clear;
		_BGImage.transform.localScale = Vector3.one * 2;
		_BGImage.rectTransform.DOAnchorPosY (-137, 0);
		_btnSkip.rectTransform.localScale = Vector3.zero; 
		var btnScale = _btnSkip.GetComponent<UITouchScale> ();
		btnScale.onTouchClick.RemoveAllListeners ();
		btnScale.onTouchClick.AddListener (() => {
			Skip();
		});
	}


	public void Show(){
		// The coroutines are started by name so that Skip can stop them by name.
		StartCoroutine ("StartDisplay");
	}

	IEnumerator StartDisplay(){
		yield return new WaitForSeconds (0.5f);
		AudioManager.Instance.PlaySoundEffect (startSoundPath);
		yield return _nextBgImage.DOColor (Color.white, 0.5f).WaitForCompletion ();
		yield return new WaitForSeconds (0.5f);
		_BGImage.rectTransform.DOAnchorPosY (0f, 0.8f);
		_BGImage.DOColor (Color.white, 0.5f);
		_textBgImage.rectTransform.DOSizeDelta (new Vector2 (598f, 191f), 1.2f);
		yield return _BGImage.rectTransform.DOScale (Vector3.one, 1.2f).WaitForCompletion ();
		StartCoroutine ("StartText");
		yield return new WaitForSeconds (0.5f);
		_btnSkip.rectTransform.DOScale (Vector3.one, 1f).SetEase (Ease.OutBack);

	}
	public void Skip(){
		StopCoroutine ("StartDisplay");
		StopCoroutine ("StartText");

		AudioManager.Instance.StopMusicByPath (typeSoundPath);
		AudioManager.Instance.StopSoundEffect (_currentSoundName);

		if (OnSkiped != null) {
			OnSkiped ();
		}
		OnFinished = null;
		OnSkiped = null;

	}

	public void ShowText(){

		_nextBgImage.DOFade (0, 0.5f);
		StartCoroutine ("StartText");

	}



	private void ShowNextDisplayImage(){

		// Moves the strip left by the width of its first child, relative to where it is now, so
		// with 600-wide children successive entries land at -600, -1200 and so on.
		_displayParent.DOAnchorPosX (-(_displayParent.GetChild (0).GetComponent<RectTransform> ().sizeDelta.x), 0.5f).SetRelative (true);
	}

	IEnumerator StartText(){

		yield return new WaitForSeconds (0.5f);

		// soundIndex is never reset, so a second run resumes after the last played entry, and a
		// run after completion plays nothing.
		while (soundIndex < displayStrings.Count) {
			_currentSoundName = soundPath + (soundIndex + 1);
			// Stops as soon as OnFinished has no subscribers, as after Skip clears it or when
			// nobody subscribed.
			if (OnFinished == null) {
				break;
			}
			ShowNextDisplayImage ();

			float dt = AudioHelper.Instance.PlaySoundEffect (_currentSoundName);
			if (soundIndex == 0) {
				_BGImage.gameObject.SetActive (true);
				AudioManager.Instance.PlayMusic (typeSoundPath, 1, true, false);
			}
			if (soundIndex >= 0) {
				_nextText.text = string.Empty;
				// Typing ends 0.2 s before the returned duration dt, and the next entry starts 0.8
				// s after it; for dt = 3 that is 2.8 s of typing and a 3.8 s wait.
				_nextText.DOText (displayStrings [soundIndex], dt - 0.2f).SetEase (Ease.Linear);
  
			}
			soundIndex++;
			yield return new WaitForSeconds (dt + 0.8f);
		}
		AudioManager.Instance.StopMusicByPath (typeSoundPath);
		if (OnFinished != null) {
			OnFinished ();
		}
	}

	IEnumerator DelayCall(float delay,Action callback){
		yield return new WaitForSeconds (delay);   
		callback ();
 
	}
}
