/*
 * Makes a 2D collider clickable by mouse and can lock it behind a video or in-app-purchase unlock.
 * Start asks UnlockManager whether this object is unlocked and, if it is not, places a lock sprite
 * as a child. While that sprite exists, a click plays a sound and opens the matching unlock popup
 * instead of raising onClick. Update detects a press on the collider and treats a release within
 * 0.5 seconds as a click. OnUnlock, which is handed to the video popup, removes the lock, records
 * the unlock and plays feedback.
 */
using UnityEngine;
using UnityEngine.Events;
using DG.Tweening;

public class SpriteTouchLock : MonoBehaviour
{
    public enum LockType
    {
        None,
        Iap,
        Video
    }

    [Header("Unlock Setting")]
    public string id;
    public IapPopUp.IapShopType iapShopType = IapPopUp.IapShopType.Full_Decora;
    public LockType lockType;
    public Sprite iapUnlockSprite;
    public Sprite adUnlockSprite;
    public Material unlockMat;
    public Vector2 lockSprPos;
    public float lockSprScale = 1f;
    public float lockSprLocalZ = -1;
    private SpriteRenderer m_lockSpr;
    [Space]
    public LayerMask layerMask;
    /// <summary>
    /// When true, presses that InputUtil.CheckMouseOnUI reports as over the UI are ignored.
    /// </summary>
    public bool checkOnUGUI = true;
    [SerializeField]
    protected UnityEvent m_onClick = new UnityEvent();
    [SerializeField]
    protected UnityEvent m_onDown = new UnityEvent();
    [SerializeField]
    protected UnityEvent m_onUp = new UnityEvent();

    public UnityEvent onClick
    {
        get { return m_onClick; }
    }

    public UnityEvent onDown
    {
        get { return m_onDown; }
    }

    public UnityEvent onUp
    {
        get { return m_onUp; }
    }

    /// <summary>
    /// The collider on this GameObject, fetched in Start. Update does nothing while it is missing
    /// or disabled.
    /// </summary>
    private Collider2D m_col;
    /// <summary>
    /// 单次触摸标识
    /// </summary>
    private bool m_isDown;
    /// <summary>
    /// 触摸的时间
    /// </summary>
    private float m_touchTimeDelta;
    /// <summary>
    /// 初始化入口函数
    /// </summary>
	void Start()
    {
        m_col = GetComponent<Collider2D>();

        // A lock sprite is created only when lockType is not None and UnlockManager reports the
        // object as still locked. Video uses adUnlockSprite and Iap uses iapUnlockSprite.
        if (lockType != LockType.None)
        {
            Sprite unlockSprite = lockType == LockType.Iap ? iapUnlockSprite : adUnlockSprite;

            if (!UnlockManager.instance.GetSpriteUnlockStatus(this))
            {
                GameObject go = new GameObject("lockSprite");
                m_lockSpr = go.AddComponent<SpriteRenderer>();
                m_lockSpr.sprite = unlockSprite;
                m_lockSpr.transform.SetParent(transform);
                m_lockSpr.transform.localPosition = new Vector3(lockSprPos.x, lockSprPos.y, lockSprLocalZ);
                m_lockSpr.transform.localScale = Vector3.one * lockSprScale;
            }
        }
    }

    void CheckClickLock()
    {
        if (m_lockSpr != null && lockType != LockType.None)
        {
            AudioManager.Instance.PlaySoundEffect("UI/button_common", 1);
            // The lock sprite must match the sprite for its type. Otherwise the click only plays
            // the sound and raises nothing.
            if (lockType == LockType.Video && m_lockSpr.sprite == adUnlockSprite)
            {
                ShowVideoAlert();
            }
            else if (lockType == LockType.Iap && m_lockSpr.sprite == iapUnlockSprite)
            {
                ShowIapPopUp();
            }
        }
        else
        {
            m_onClick.Invoke();
        }
    }

    void ShowVideoAlert()
    {
        // OnUnlock is registered with the popup together with id, so a completed video unlock
        // reaches this object.
        IapPopUp popup = BasePopUp.Show<IapPopUp>("MiniIapPopup");

        popup.shopType = iapShopType;
        popup.SetVideoUnlockCallback(id, OnUnlock);
    }

    void ShowIapPopUp()
    {
        // Parents the popup prefab under the object tagged Canvas and resets its local scale and
        // position to the canvas origin. No unlock callback is registered on this path.
        Transform iapPopUpTrans = GameObject.Instantiate(Resources.Load<Transform>("IapPopUp")) as Transform;
        iapPopUpTrans.SetParent(GameObject.FindGameObjectWithTag("Canvas").transform);
        iapPopUpTrans.localScale = Vector3.one;
        iapPopUpTrans.localPosition = Vector3.zero;
    }

    void OnUnlock()
    {
        Unlock();

        AudioManager.Instance.PlaySoundEffect("UI/KeyUnlock", 1);
        Transform iconParticle = GameObject.Instantiate(Resources.Load<Transform>("IconParticle")) as Transform;
        iconParticle.transform.SetParent(transform);
        iconParticle.transform.localScale = Vector3.one;
        iconParticle.transform.localPosition = Vector3.zero;
        Destroy(iconParticle.gameObject, 3);


        Sequence sequence = DOTween.Sequence();
        // Both target scales are read when the sequence is built. A scale of 1 pulses to 1.2 and
        // back to 1 over 0.4 seconds, and DOScale with a float sets all three axes.
        sequence.Append(transform.DOScale(transform.localScale.x + 0.2f, 0.2f));
        sequence.Append(transform.DOScale(transform.localScale.x, 0.2f));
        sequence.Play();
    }

    public void Unlock(bool save = true)
    {
        // With save false, the lock sprite is removed without recording the unlock in
        // UnlockManager. A repeated call only repeats the save, because m_lockSpr is already null.
        if (save)
            UnlockManager.instance.SaveSpriteIconUnlock(this);

        if (m_lockSpr)
        {
            Destroy(m_lockSpr.gameObject);
        }
        m_lockSpr = null;
    }


    void Update()
    {
        if (m_col == null || !m_col.enabled)
            return;

        // A press counts only when the first collider under the pointer, after layerMask
        // filtering, is this one. The press time comes from realtimeSinceStartup, which ignores
        // Time.timeScale.
        if (Input.GetMouseButtonDown(0))
        {
            if (!checkOnUGUI || !InputUtil.CheckMouseOnUI())
            {
                Collider2D[] cols = Physics2D.OverlapPointAll(Camera.main.ScreenToWorldPoint(Input.mousePosition), layerMask);
                if (cols != null && cols.Length > 0 && cols[0] == m_col)
                {
                    m_isDown = true;
                    m_touchTimeDelta = Time.realtimeSinceStartup;
                    m_onDown.Invoke();
                }
            }
        }

        // 触摸的时间间隔，有没有超过0.5. 超过了则视为不是点击
        if (m_isDown && Input.GetMouseButtonUp(0) && Time.realtimeSinceStartup - m_touchTimeDelta < 0.5f)
        {
            // Example: a press at 10.0 s and a release at 10.3 s gives 0.3 < 0.5, so the collider
            // under the pointer is checked for a click. With a release at 10.6 s this block is
            // skipped, m_isDown stays set and onUp is not raised.
            Collider2D[] cols = Physics2D.OverlapPointAll(Camera.main.ScreenToWorldPoint(Input.mousePosition), layerMask);
            if (cols != null && cols.Length > 0 && cols[0] == m_col)
            {
                CheckClickLock();
            }

            m_isDown = false;
            // Raised for any release within the time limit, even one that ended off the collider.
            m_onUp.Invoke();
        }
    }
}
