/*
 * A tool icon that can be locked behind a purchase or a rewarded video. On Start, if UnlockManager
 * reports the icon as still locked, a lock overlay is added and any Toggle is made
 * non-interactive. Clicks on a locked icon open the matching popup, and a video unlock removes the
 * overlay with a particle and a scale bounce. Once unlocked, the configured event fires on a plain
 * click or, when a Toggle is present, when the toggle turns on.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using DG.Tweening;

public class ToolIconButton : MonoBehaviour, IPointerClickHandler
{
    public enum LockType
    {
        None,
        Iap,
        Video
    }

    [Header("Unlock Setting")]
    public string id;

    public LockType lockType;

    public Sprite iapUnlockSprite;

    public Sprite adUnlockSprite;

    public Material unlockMat;

    public Vector2 lockImgPos;

    public IapPopUp.IapShopType iapShopType = IapPopUp.IapShopType.Full_Decora;

    public float lockImgScale = 1f;


    Toggle m_tg;

    bool m_tg_default;

    Image m_lockImg;

    [Header("Call Funtions")]
    [SerializeField]
    private UnityEvent m_onClick = new UnityEvent();

    public UnityEvent onClickEvent
    {
        get
        {
            return m_onClick;
        }
    }

    // Use this for initialization
    void Start()
    {
        m_tg = GetComponent<Toggle>();

        if (m_tg)
        {
            m_tg.onValueChanged.AddListener(OnToggleChange);
            m_tg_default = m_tg.isOn;
        }

        if (lockType != LockType.None)
        {
            // The overlay sprite is picked by lock type, and the click handler later compares
            // against it to choose the popup.
            Sprite unlockSprite = (lockType == LockType.Iap) ? iapUnlockSprite : adUnlockSprite;
            if (!UnlockManager.instance.GetSideIconUnlockStatus(this))
            {
                GameObject imgGo = new GameObject("lockImg");
                m_lockImg = imgGo.AddComponent<Image>();
                // The overlay ignores raycasts so clicks still reach this icon, and its small
                // negative z keeps it in front.
                m_lockImg.raycastTarget = false;
                m_lockImg.sprite = unlockSprite;
                m_lockImg.material = unlockMat;
                m_lockImg.rectTransform.SetParent(transform);
                m_lockImg.transform.localPosition = new Vector3(lockImgPos.x, lockImgPos.y, -0.01f);
                m_lockImg.transform.localScale = Vector3.one * lockImgScale;
                m_lockImg.SetNativeSize();

                if (m_tg)
                {
                    m_tg.interactable = false;
                }
            }
        }
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        // While the overlay exists, clicks only open an unlock popup, and not at the end of a
        // drag.
        if (m_lockImg != null && lockType != LockType.None)
        {
            AudioManager.Instance.PlaySoundEffect(
                "UI/button_common",
                1f);

            if (lockType == LockType.Video && m_lockImg.sprite == adUnlockSprite)
            {
                if (!eventData.dragging)
                {
                    ShowVideoAlert();
                }
            }
            else if (lockType == LockType.Iap && m_lockImg.sprite == iapUnlockSprite)
            {
                if (!eventData.dragging)
                    ShowIapPopUp();
            }

        }
        else if (m_tg == null)
        {
            // Icons with a Toggle fire the event through OnToggleChange instead, so it is not
            // invoked twice.
            onClickEvent.Invoke();
        }
    }

    void ShowVideoAlert()
    {
        IapPopUp popUp = BasePopUp.Show<IapPopUp>("MiniIapPopup");
        popUp.shopType = iapShopType;
        popUp.SetVideoUnlockCallback(id, OnUnlock);
    }

    void ShowIapPopUp()
    {
        var popUpTransform = Instantiate<Transform>(Resources.Load<Transform>("IapPopUp"));
        popUpTransform.SetParent(GameObject.FindGameObjectWithTag("Canvas").transform);
        popUpTransform.localScale = Vector3.one;
        popUpTransform.localPosition = Vector3.zero;
    }

    void OnUnlock()
    {
        Unlock();

        AudioManager.Instance.PlaySoundEffect("UI/KeyUnlock", 1f);

        Transform particle = Instantiate<Transform>(Resources.Load<Transform>("IconParticle"));
        particle.transform.SetParent(transform);
        particle.transform.localScale = Vector3.one;
        particle.transform.localPosition = Vector3.zero;
        Destroy(particle.gameObject, 3f);

        Sequence seq = DOTween.Sequence();
        // Both tweens read the scale when the sequence is built, so a scale of 1 goes to 1.2 and
        // back to 1.
        seq.Append(transform.DOScale(transform.localScale.x + 0.2f, 0.2f));
        seq.Append(transform.DOScale(transform.localScale.x, 0.2f));
        seq.Play();
    }

    public void Unlock(bool save = true)
    {
        if (save)
        {
            UnlockManager.instance.SaveSideIconUnlock(this);
        }

        if (m_lockImg)
        {
            Destroy(m_lockImg.gameObject);
        }

        if (m_tg)
        {
            m_tg.interactable = true;
        }

        // Clearing the reference sends later clicks down the unlocked path.
        m_lockImg = null;
    }

    void OnToggleChange(bool flag)
    {
        // Fires only on a change to on. With a default of off, switching on invokes the event, and
        // switching off just records the new state.
        if (flag && m_tg_default != flag)
        {
            onClickEvent.Invoke();
        }

        m_tg_default = flag;
    }
}
