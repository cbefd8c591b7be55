/*
 * Holds the story page's skip button and two hand hints, all found by child path in Awake, and
 * animates them. The skip button scales in after a 1 s delay and then becomes clickable. The hand
 * tip loops a fade-in, move and fade-out, while the click tip is only placed and toggled.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class StoryUIController : MonoBehaviour {
	[HideInInspector]
	public RectTransform btnSkip;
	[HideInInspector]
	public RectTransform handTip;
	[HideInInspector]
	public RectTransform handClickTip;

    private Sequence m_HandTipQue;

	public void Init(){
		
	}

	void Awake(){
		handTip = transform.Find ("HandUITip").GetComponent<RectTransform> ();
		handClickTip = transform.Find ("HandClickTip").GetComponent<RectTransform> ();
		btnSkip = transform.Find ("Right_Top_Anchor/btnSkip").GetComponent<RectTransform> ();
	}

	public IEnumerator ShowUI (float delay){
		yield return new WaitForSeconds (delay);

	}
	public void ShowSkipBtn (){
		
		btnSkip.DOScale (Vector3.one, 0.5f).SetEase (Ease.OutBack).OnComplete (()=>{
			btnSkip.GetComponent<Image>().raycastTarget = true;
		}).SetDelay (1.0f);
	}
	public void HideHandTip (){
		m_HandTipQue.Kill ();
		handTip.gameObject.SetActive (false);
	}
	public void ShowHandTip(Vector3 startPos , Vector3 endPos , float during){
		// Killing the previous sequence keeps a single loop running when the tip is shown again.
		m_HandTipQue.Kill ();
		handTip.gameObject.SetActive (true);

		handTip.GetComponentInChildren<Image> ().color = Color.white;

		handTip.position = startPos;
		handTip.transform.SetAsLastSibling ();
		m_HandTipQue = DOTween.Sequence ();
		m_HandTipQue.Append(handTip.GetComponentInChildren<Image>().DOFade(1f,0.2f))
			.Append(handTip.transform.DOMove(endPos, during).SetEase(Ease.OutSine))
			.Append(handTip.GetComponentInChildren<Image>().DOFade(0f,0.2f))
			.AppendInterval(0.2f);

		// Loops until HideHandTip or the next ShowHandTip kills it; each cycle takes 0.6 s plus
		// during, e.g. 1.6 s when during is 1.
		m_HandTipQue.SetLoops (-1);
		m_HandTipQue.Play ();

	}

	public void HideHandClickTip(){
		handClickTip.gameObject.SetActive (false);

	}

	public void ShowHandClickTip(Vector3 pos){
		handClickTip.transform.position = pos;
		handClickTip.gameObject.SetActive (true);
	}

}
