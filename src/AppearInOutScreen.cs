/*
 * Slides a sprite horizontally in from the left or right screen edge and back out with DOTween,
 * and can pulse its scale once it has arrived. Start measures the sprite and works out the
 * on-screen and off-screen x positions, which stay zero until Start has run, then can schedule
 * show after a delay. show and hide check the showing flag, kill the tweens on the transform, play
 * a sound and raise begin and end UnityEvents around each slide.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine.Events;

public class AppearInOutScreen : MonoBehaviour {

	public bool autoShow;
	public float autoShowDelay;
	public float appearOffsetX;
	public bool appearIndicate;
	public enum AppearType {
		Left,
		Right
	}
	public AppearType appearType;

	/// <summary>
	/// Set true when show starts and false only when the hide slide completes.
	/// </summary>
	bool m_isShowing;
	/// <summary>
	/// True only between the end of a show slide and the next show; hide leaves it as it is.
	/// </summary>
	bool m_isShowEnd;
	public bool isShowing{
		get{ return m_isShowing;}
	}

	public bool isShowEnd {
		get {
			return m_isShowEnd;
		}
	}

	public bool disappearActive = true;
	public EventCallBack eventCallBack = new EventCallBack();

	[System.Serializable]
	public class EventCallBack {
		[SerializeField]
		public UnityEvent OnShowBegin = new UnityEvent();
		public UnityEvent OnShowEnd = new UnityEvent();
		[SerializeField]
		public UnityEvent OnHideBegin = new UnityEvent();
		public UnityEvent OnHideEnd = new UnityEvent();
	}
	public AudioClip showSound;
	public AudioClip disappearSound;

	public Ease appearEase = Ease.OutBack;
	public Ease disappearEase = Ease.InBack;
	public float showTime = 0.5f;
	public float hideTime = 0.5f;

	float hideX;
	float desinationX;
	float spriteWidth;//图片宽度
	Vector3 m_scale;

	// Use this for initialization
	void Start () {
		SpriteRenderer renderer = this.gameObject.GetComponent<SpriteRenderer> ();
		spriteWidth = renderer.bounds.size.x;
		m_scale = transform.localScale;

		if (appearType == AppearType.Left) {
			// For a left edge at -5, a width of 2 and an offset of 0.3, a sprite centred on its
			// transform stops at -3.7, and it hides at about -6.33, which puts its right edge off
			// screen.
			desinationX = Native2dScreenUtil.GetScreenBottomLeft().x + spriteWidth / 2 + appearOffsetX;
			hideX = Native2dScreenUtil.GetScreenBottomLeft().x - spriteWidth / 1.5f;
		} else {
			desinationX = Native2dScreenUtil.GetScreenBottomRight().x - spriteWidth / 2 + appearOffsetX;
			hideX = Native2dScreenUtil.GetScreenBottomRight().x + spriteWidth / 1.5f;
		}

		if (autoShow) {
			StartCoroutine(showWithDelay (autoShowDelay));
		}
	}

	IEnumerator showWithDelay(float time){
		yield return new WaitForSeconds (time);
		show ();
	}
		
		
	public void show(){
		// show is ignored until a hide slide has finished, since the flag clears only then.
		if(m_isShowing){
			return;
		}
		AudioManager.Instance.PlaySoundEffect (showSound, 1f, 0f);
		m_isShowing = true;
		m_isShowEnd = false;
		// Stops a running pulse loop or hide slide so only this slide moves the object, and undoes
		// the scale that a stopped pulse left.
		transform.DOKill (false);
		transform.localScale = m_scale;

		Sequence appearSequence = DOTween.Sequence().SetTarget(transform);
		appearSequence.Append(transform.DOMoveX(desinationX, showTime).SetEase(appearEase));
		appearSequence.Play().OnComplete(() => {
			eventCallBack.OnShowEnd.Invoke();
			m_isShowEnd = true;
			if(appearIndicate){
				indicateAnimation();
			}
		});
		eventCallBack.OnShowBegin.Invoke();
	}

	public void hide(){
		// A hide during a show slide still runs, because the flag is set as soon as show starts.
		if(!m_isShowing){
			return;
		}
		AudioManager.Instance.PlaySoundEffect (disappearSound, 1f, 0f);
		// Stops a running show slide, so its end starts no pulse, and the pulse loop.
		transform.DOKill (false);
		transform.DOMoveX (hideX, hideTime).OnComplete(() => {
			m_isShowing = false;
			eventCallBack.OnHideEnd.Invoke();
			// The object is deactivated unless disappearActive is true.
			transform.gameObject.SetActive(disappearActive);
		}).SetEase(disappearEase);
		eventCallBack.OnHideBegin.Invoke();
	}

	public void hide(bool active){
		// The value stays set for later calls to hide().
		disappearActive = active;
		hide ();
	}

	void indicateAnimation(){
		transform.DOKill (false);
		// Adds 0.1 to each axis and yoyos back every 0.5 seconds, without end.
		transform.DOScale (new Vector2(0.1f, 0.1f), 0.5f).SetRelative ().SetLoops (-1, LoopType.Yoyo);
	}


}
