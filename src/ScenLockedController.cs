/*
 * Covers a locked scene with a dimming overlay and a lock button. The Start coroutine fades the
 * mask to 0.7, scales the button in and starts its pulse. After 0.25 s it opens the unlock popup,
 * enables the button and listens for "event_unlock_level". Remove, reached from that event or from
 * an unlock, tears everything down and destroys the overlay.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using DG.Tweening;

public class ScenLockedController : MonoBehaviour
{
	public static ScenLockedController Instance;
	///< 按钮YOYO动画
	private Tween m_yoyoTween;
	public Image mask;
	public Transform lockBtn;

	[HideInInspector]
	public string unlockId;
	public System.Action removed;
	/// <summary>
	/// 锁按钮的原始大小
	/// </summary>
	private Vector3 m_LockScale;

	private IEnumerator Start()
	{
		(transform as RectTransform).offsetMin = new Vector2(0f, 0f);
		(transform as RectTransform).offsetMax = new Vector2(0f, 0f);
		Instance = this;
		m_LockScale = lockBtn.localScale;
		mask.color = new Color(0, 0, 0, 0);
		lockBtn.localScale = Vector3.zero;
		lockBtn.GetComponent<Button>().enabled = false;

		yield return mask.DOFade(0.7f, 0.25f).WaitForCompletion();

		yield return lockBtn.DOScale(m_LockScale, 0.5f).SetEase(Ease.OutBack).WaitForCompletion();
		// Non-null only between the intro finishing and Remove, which is what gates OnClickLock.
		m_yoyoTween = lockBtn.transform.DOScale(m_LockScale * 1.1f, 1f).SetLoops(-1, LoopType.Yoyo);

		yield return new WaitForSeconds(0.25f);
		ShowVideoAlert();
		lockBtn.GetComponent<Button>().enabled = true;
		Messenger.AddListener("event_unlock_level", Remove);
	}

	private void ShowVideoAlert()
	{
		var prefabName = "MiniIapPopup";
		var prefab = Resources.Load<Transform>(prefabName);
		var alert = Instantiate(prefab);

		// Parented beside this overlay, not inside it, so destroying the overlay leaves the popup
		// in place.
		alert.SetParent(transform.parent);
		alert.localScale = Vector3.one;
		alert.localPosition = Vector3.zero;

		var alertScript = alert.GetComponent<IapPopUp>();
		alertScript.shopType = IapPopUp.IapShopType.Full_Level;
		alertScript.SetVideoUnlockCallback(unlockId, OnUnlock);
	}

	private void OnUnlock()
	{
		// The unlock is saved before the teardown starts.
		UnlockManager.instance.SaveMapSceneUnlocked(unlockId);
		Remove();
	}

	public void OnClickMap ()
	{
		Loading.Create("MapPage",0);
	}

	public void OnClickLock()
	{
		if (this.enabled && m_yoyoTween != null)
		{
			AudioManager.Instance.PlaySoundEffect("UI/button_common");
			ShowVideoAlert ();
		}
	}

	public void Remove()
	{
		AudioManager.Instance.PlaySoundEffect("UI/KeyUnlock");
		Messenger.RemoveListener("event_unlock_level", Remove);
		this.enabled = false;
		m_yoyoTween.Kill();
		m_yoyoTween = null;
		lockBtn.GetComponent<Button>().interactable = false;
		lockBtn.DOScale(0f, 0.4f).SetEase(Ease.InBack);
		// Instance is cleared and removed is invoked only after the fade ends, 0.55 s after Remove
		// starts.
		mask.DOFade(0f, 0.25f).SetDelay(0.3f).OnComplete(() =>
		{
			if(removed != null)
			{
				removed();
			}
			Destroy(gameObject);
			Instance = null;
		});
	}
}
