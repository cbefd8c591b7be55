/*
 * Shows a modal yes/no popup. Create instantiates the AlertPopUp resource under the root Canvas
 * object. Show sets the text, dispatches the popup and pause events, subscribes the callback and
 * animates the popup in. A YES or NO click stores the result, and Close animates the popup out,
 * then dispatches resume, passes the result to the subscribers, clears them and destroys the
 * popup.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class AlertPopUpController : MonoBehaviour {
    public static AlertPopUpController instance;
    public Image mask;
    public RectTransform container;
    public Text txtInfo;

    public event Action<bool> OnCallBack;

    private bool m_result = false;

	void Awake(){
		instance = this;
		Color c = mask.color;
		c.a = 0;
		mask.color = c;
		container.localScale = Vector3.zero;
	}
	public void Show(string info , Action<bool> callBack){
        if (!string.IsNullOrEmpty(info))
        {
            txtInfo.text = info;
        }
		
		Messenger.DispatchEvent ("event_popup");
		Messenger.DispatchEvent (Director.EVENT_PAUSE);
		container.localScale = Vector3.zero;
		// Each Show call adds one more subscriber, and all of them receive the same result when
		// the popup closes.
		OnCallBack += callBack;
		mask.DOFade (0.5f, 0.25f);
		AudioManager.Instance.PlaySoundEffect ("UI/pop_up_open", 1f, 0.5f);
		container.DOScale (Vector3.one, 0.7f).SetEase (Ease.OutQuart).SetDelay (0.5f);

	}

    public void OnClickYES() {
        // Close sets enabled to false, so clicks that arrive during the closing animation are
        // ignored.
        if (enabled)
        {

			AudioManager.Instance.PlaySoundEffect ("UI/button_common");
            m_result = true;
            Close();
        }
    }

    public void OnClickNO() {
        if (enabled)
        {

			AudioManager.Instance.PlaySoundEffect ("UI/button_common");
            m_result = false;
            Close();
        }
    }




	private void Close(){
		enabled = false;
		foreach(Button btn in GetComponentsInChildren<Button>()){
			btn.enabled = false;
		}
		AudioManager.Instance.PlaySoundEffect ("UI/pop_up_close", 1f, 0.5f);
		// The container shrinks from 0.5 s to 1.2 s and the mask fades from 1.0 s to 1.3 s, so the
		// callback below runs only after the popup is gone.
		container.DOScale (0f, 0.7f).SetDelay (.5f).SetEase (Ease.InQuart);
		mask.DOFade (0, .3f).SetDelay (1f).OnComplete (() => {
			Messenger.DispatchEvent (Director.EVENT_RESUME); //每次隐藏弹窗后，继续游戏计时器

            if (OnCallBack != null)
            {
                OnCallBack(m_result);
            }
            OnCallBack = null;
			Destroy (gameObject);
		});

    }


	public static AlertPopUpController Create(){
		var assetController = Resources.Load<RectTransform> ("AlertPopUp");
		if(assetController){
			var newController = GameObject.Instantiate<RectTransform>(assetController);
			// SetParent keeps the world position by default, so local scale and position are reset
			// afterwards to centre the popup on the canvas.
			newController.SetParent(GameObject.Find("/Canvas").transform);
			newController.localScale = Vector3.one;
			newController.localPosition = Vector3.zero;
			return newController.GetComponent<AlertPopUpController>();
		}
		return null;
	}

    void OnDestroy()
    {
        if (instance == this)
            instance = null;
    }



}
