using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// A dialog that works like the confirm pop-up. It also has a whole-screen tap that counts as yes.
/// </summary>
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
        Color color = this.mask.color;
        color.a = 0f;
        this.mask.color = color;
        this.container.localScale = Vector3.zero;
    }

    public void Show(string info, Action<bool> callBack)
    {
        if (!string.IsNullOrEmpty(info))
        {
            this.txtInfo.text = info;
        }
        Messenger.DispatchEvent("event_popup");
        Messenger.DispatchEvent(Director.EVENT_PAUSE);
        this.container.localScale = Vector3.zero;
        // Callbacks are added with +=, so they stack across repeated calls to Show.
        this.OnCallBack += callBack;
        this.mask.DOFade(0.5f, 0.25f);
        AudioManager.Instance.PlaySoundEffect("UI/pop_up_open", 1f, 0.5f);

        this.container.DOScale(Vector3.one, 0.7f).SetEase(Ease.OutQuart).SetDelay(0.5f);

    }

    public void OnClickScreen()
    {
        // Disabled by Close, so only the first tap or button press counts.
        if (base.enabled)
        {
            AudioManager.Instance.PlaySoundEffect("UI/button_common", 1f, 0);
            this.m_result = true;
            this.Close();
        }

    }

    public void OnClickYES()
    {
        if (base.enabled)
        {
            AudioManager.Instance.PlaySoundEffect("UI/button_common", 1f, 0);
            this.m_result = true;
            this.Close();
        }

    }
    public void OnClickNO()
    {
        if (base.enabled)
        {
            AudioManager.Instance.PlaySoundEffect("UI/button_common", 1f, 0);
            this.m_result = false;
            this.Close();
        }

    }
    private void Close()
    {
        base.enabled = false;
        Button[] components = base.GetComponentsInChildren<Button>();
        Button[] array = components;
        for (int i = 0; i < array.Length; i++)
        {
            Button button = array[i];
            button.enabled = false;
        }
        AudioManager.Instance.PlaySoundEffect("UI/pop_up_close", 1f, 0.5f);
        this.container.DOScale(0f, 0.7f).SetDelay(0.5f).SetEase(Ease.InQuart);
        // The callback runs after play resumes, and then the dialog is destroyed.
        this.mask.DOFade(0f, 0.3f).SetDelay(1f).OnComplete(delegate
        {
            Messenger.DispatchEvent(Director.EVENT_RESUME);
            if (this.OnCallBack != null)
            {
                this.OnCallBack(this.m_result);
            }
            UnityEngine.Object.Destroy(base.gameObject);
        });
    }
    /// <summary>
    /// Returns null if the prefab is missing. The object must sit at the root path "/Canvas".
    /// </summary>
    public static CongratulationPopUpController Create()
    {
        RectTransform original = Resources.Load<RectTransform>("CongratulationPopUp");
        if (original != null)
        {
            RectTransform rectTransform = UnityEngine.Object.Instantiate<RectTransform>(original);
            rectTransform.SetParent(GameObject.Find("/Canvas").transform);
            rectTransform.localScale = Vector3.one;
            rectTransform.localPosition = Vector3.zero;
            return rectTransform.GetComponent<CongratulationPopUpController>();
        }
        return null;
    }
    private void OnDestroy()
    {
        instance = null;
    }
}
