/*
 * Congratulation dialog created from the CongratulationPopUp prefab, with the same show and close
 * sequence as the confirm dialog. Tapping the screen or yes answers true and no answers false. The
 * answer reaches the callback after the exit animation, once the game has resumed.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class CongratulationPopUpController : MonoBehaviour
{
    public static CongratulationPopUpController instance;

    public Image mask;
    public RectTransform container;
    public Text txtInfo;
    private bool m_result;
    public event Action<bool> OnCallBack;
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
        // Callbacks accumulate with +=, so each Show call adds another handler.
        OnCallBack += callBack;
        mask.DOFade(0.5f, 0.25f);
        AudioManager.Instance.PlaySoundEffect("UI/pop_up_open", 1f, 0.5f);

        // The box grows from 0.5 s to 1.2 s after Show.
        container.DOScale(Vector3.one, 0.7f).SetEase(Ease.OutQuart).SetDelay(0.5f);

    }

    /// <summary>
    /// A tap anywhere counts as yes; the enabled check lets only the first tap count.
    /// </summary>
    public void OnClickScreen()
    {
        if (enabled)
        {
            AudioManager.Instance.PlaySoundEffect("UI/button_common", 1f, 0);
            m_result = true;
            Close();
        }

    }

    public void OnClickYES()
    {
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
        container.DOScale(0f, 0.7f).SetDelay(0.5f).SetEase(Ease.InQuart);
        // The mask fade ends at 1.3 s, after the box has finished shrinking at 1.2 s, and only
        // then does the game resume and the callback run.
        mask.DOFade(0f, 0.3f).SetDelay(1f).OnComplete(delegate
        {
            Messenger.DispatchEvent(Director.EVENT_RESUME);
            if (OnCallBack != null)
            {
                OnCallBack(m_result);
            }
            Destroy(gameObject);
        });
    }
    /// <summary>
    /// Returns null when the prefab cannot be loaded; the copy is parented to the root object named
    /// Canvas.
    /// </summary>
    public static CongratulationPopUpController Create()
    {
        RectTransform original = Resources.Load<RectTransform>("CongratulationPopUp");
        if (original != null)
        {
            RectTransform rectTransform = Instantiate(original);
            rectTransform.SetParent(GameObject.Find("/Canvas").transform);
            rectTransform.localScale = Vector3.one;
            rectTransform.localPosition = Vector3.zero;
            return rectTransform.GetComponent<CongratulationPopUpController>();
        }
        return null;
    }
    private void OnDestroy()
    {
        // Clears the static reference whenever an instance is destroyed, whichever instance it
        // points at.
        instance = null;
    }
}
