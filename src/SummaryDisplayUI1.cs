/*
 * Plays a narrated summary over a single text box: an intro animation, then one voice clip and one
 * typed line for each entry of displayStrings. Awake caches children by path, hides the front
 * background and the text box, and routes the skip button to Skip. StartDisplay fades the front
 * background in, brings the text box and its bg child in and shows the text mask. It then starts
 * StartText and pops in the skip button. Finishing raises OnFinished. Skip stops the coroutines
 * and audio, raises OnSkiped and clears both events.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System;
 
public class SummaryDisplayUI1 : MonoBehaviour {
	public string startSoundPath;
	public string soundPath;
	public string typeSoundPath;

	[HideInInspector]
	public Transform _maskImage;
	[HideInInspector]
	public Image _textBGImage;
	[HideInInspector]
	public Image _nextBgImage;
	[HideInInspector]
	public Text _nextText;
	[HideInInspector]
	public Image _btnSkip;
	[HideInInspector]
	public Image _textMask;
	private int soundIndex;
	private string _currentSoundName;

	public List<string> displayStrings = new List<string>();
	public event Action OnFinished;
	public event Action OnSkiped;
	void Awake(){
		_maskImage = transform.Find ("Mask");
		_textBGImage = transform.Find ("TextBG").GetComponent<Image> ();
		_nextBgImage = transform.Find ("FrontBG").GetComponent<Image> ();
		_nextText = _textBGImage.GetComponentInChildren<Text> ();
		_btnSkip = transform.Find ("SkipNextBtn").GetComponent<Image> ();

		_nextBgImage.color = Color.clear;
		_textMask = transform.Find ("TextMask").GetComponent<Image> ();
		_textBGImage.color = Color.clear;
		_textBGImage.transform.Find ("bg").GetComponent<Image> ().color = Color.clear;
		// The text box starts at double scale, 137 units lower and transparent, and StartDisplay
		// animates it back to scale one at y 0.
		_textBGImage.transform.localScale = Vector3.one * 2;
		_textBGImage.rectTransform.DOAnchorPosY (-137, 0);
		_btnSkip.rectTransform.localScale = Vector3.zero; 
		var btnScale = _btnSkip.GetComponent<UITouchScale> ();
		btnScale.onTouchClick.RemoveAllListeners ();
		btnScale.onTouchClick.AddListener (() => {
			Skip();
		});
	}


	public void Show(){
		// Started by name so that Skip can stop it with StopCoroutine by name.
		StartCoroutine ("StartDisplay");
	}

	IEnumerator StartDisplay(){
		yield return new WaitForSeconds (0.5f);
		AudioManager.Instance.PlaySoundEffect (startSoundPath);
		yield return _nextBgImage.DOColor (Color.white, 0.5f).WaitForCompletion ();
		yield return new WaitForSeconds (0.5f);
		_textBGImage.rectTransform.DOAnchorPosY (0f, 0.8f);
		_textBGImage.DOColor (Color.white, 0.5f);
		_textBGImage.transform.Find ("bg").GetComponent<Image> ().DOColor (Color.white, 0.5f);
		_textMask.gameObject.SetActive (true);
		yield return _textBGImage.rectTransform.DOScale (Vector3.one, 1.2f).WaitForCompletion ();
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
		// Fades the front background out and starts the text loop directly, without the intro
		// animation.
		StartCoroutine ("StartText");

	}

	IEnumerator StartText(){

		yield return new WaitForSeconds (0.5f);

		// soundIndex is never reset, so a later run continues after the last played entry and
		// plays nothing once all entries are done.
		while (soundIndex < displayStrings.Count) {
			// Clip names use a 1-based index, so entry 0 plays soundPath followed by 1.
			_currentSoundName = soundPath + (soundIndex + 1);
			// Ends the loop once OnFinished has no subscribers, which is the case after Skip or
			// when nobody subscribed.
			if (OnFinished == null) {
				break;
			}
			float dt = AudioHelper.Instance.PlaySoundEffect (_currentSoundName);
			if (soundIndex == 0) {
				_textBGImage.gameObject.SetActive (true);
				AudioManager.Instance.PlayMusic (typeSoundPath, 1, true, false);
			}
			if (soundIndex >= 0) {
				_nextText.text = string.Empty;
				_nextText.DOText (displayStrings [soundIndex], dt - 0.2f).SetEase (Ease.Linear);
  
			}
			soundIndex++;
			// For a returned duration of 3 s, the line types over 2.8 s and the next entry begins
			// after 3.8 s.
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
