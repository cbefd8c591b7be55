/*
 * Yes/no dialog created from one of three Resources prefabs under the root Canvas. Show pauses the
 * game, fades in the mask and scales the box in after a delay. A button press records the answer,
 * turns off further input and plays the exit. When the mask fade ends, the game resumes, the
 * callback gets the answer and the object is destroyed. The static instance points at the dialog
 * that woke most recently.
 */
using DG.Tweening;
using System;
using UnityEngine;
using UnityEngine.UI;

public class ConfirmPopUpController : MonoBehaviour
{
    public static ConfirmPopUpController instance;

    public Image mask;
    public RectTransform container;
    public Text txtInfo;
    private bool m_result;
    public event Action<bool> OnCallBack;
    /// <summary>
    /// Hides the box and clears the mask before the first frame, so nothing shows until Show
    /// animates them.
    /// </summary>
    private void Awake()
    {
        instance = this;
        Color color = mask.color;
        color.a = 0f;
        mask.color = color;
        container.localScale = Vector3.zero;
    }

    public void Show(string info, Action<bool> callBack)
    {
        if (!string.IsNullOrEmpty(info))
        {
            txtInfo.text = info;
        }
        Messenger.DispatchEvent("event_popup");
        Messenger.DispatchEvent(Director.EVENT_PAUSE);
        container.localScale = Vector3.zero;
        // Callbacks are added with +=, so calling Show twice makes both run with the same answer.
        OnCallBack += callBack;
        mask.DOFade(0.5f, 0.25f);
        AudioManager.Instance.PlaySoundEffect("UI/pop_up_open", 1f, 0.5f);

        // The box starts growing at 0.5 s and is full size at 1.2 s.
        container.DOScale(Vector3.one, 0.7f).SetEase(Ease.OutQuart).SetDelay(0.5f);

    }
    public void OnClickYES()
    {
        // Close sets enabled to false, so any later press on either button is ignored.
        if (enabled)
        {
            AudioManager.Instance.PlaySoundEffect("UI/button_common", 1f, 0);
            m_result = true;
            Close();
        }

    }
    public void OnClickNO()
    {
        if (enabled)
        {
            AudioManager.Instance.PlaySoundEffect("UI/button_common", 1f, 0);
            m_result = false;
            Close();
        }

    }
    private void Close()
    {
        enabled = false;
        foreach (Button button in GetComponentsInChildren<Button>())
        {
            button.enabled = false;
        }
        AudioManager.Instance.PlaySoundEffect("UI/pop_up_close", 1f, 0.5f);
        // The box shrinks from 0.5 s to 1.2 s and the mask fades from 1.0 s to 1.3 s, so the
        // callback in OnComplete runs after both have finished.
        container.DOScale(0f, 0.7f).SetDelay(0.5f).SetEase(Ease.InQuart);
        mask.DOFade(0f, 0.3f).SetDelay(1f).OnComplete(delegate
        {
            Messenger.DispatchEvent(Director.EVENT_RESUME);
            if (OnCallBack != null)
            {
                OnCallBack(m_result);
            }
            // Drops the handlers after the one call, before the object is destroyed.
            OnCallBack = null;
            Destroy(gameObject);
        });
    }
    public static ConfirmPopUpController CreateAlert()
    {
        RectTransform original = Resources.Load<RectTransform>("ConfirmPopUp");
        if (original != null)
        {
            RectTransform rectTransform = Instantiate(original);
            // Parents to the root object named Canvas, found by path and not by tag; returns null
            // when the prefab cannot be loaded.
            rectTransform.SetParent(GameObject.Find("/Canvas").transform);
            rectTransform.localScale = Vector3.one;
            rectTransform.localPosition = Vector3.zero;
            return rectTransform.GetComponent<ConfirmPopUpController>();
        }
        return null;
    }

    public static ConfirmPopUpController CreateAlert2()
    {
        // Same steps as CreateAlert, using the ConfirmPopUp2 prefab.
        RectTransform original = Resources.Load<RectTransform>("ConfirmPopUp2");
        if (original != null)
        {
            RectTransform rectTransform = Instantiate(original);
            rectTransform.SetParent(GameObject.Find("/Canvas").transform);
            rectTransform.localScale = Vector3.one;
            rectTransform.localPosition = Vector3.zero;
            return rectTransform.GetComponent<ConfirmPopUpController>();
        }
        return null;
    }

    public static ConfirmPopUpController CreateRestart()
    {
        // Same steps as CreateAlert, using the RestartPopUp prefab.
        RectTransform original = Resources.Load<RectTransform>("RestartPopUp");
        if (original != null)
        {
            RectTransform rectTransform = Instantiate(original);
            rectTransform.SetParent(GameObject.Find("/Canvas").transform);
            rectTransform.localScale = Vector3.one;
            rectTransform.localPosition = Vector3.zero;
            return rectTransform.GetComponent<ConfirmPopUpController>();
        }
        return null;
    }

    private void OnDestroy()
    {
        // Clears the static reference only when no newer dialog has replaced it.
        if (instance == this)
            instance = null;
    }
}
