/*
 * Gives a UI element press feedback. Pointer down invokes onTouchDown, plays a pulse or squash
 * animation on target and can play the sound. Up and click invoke their own events, and click
 * plays the sound unless down already did. Every handler first asks CheckEnable, which rejects
 * input when this component is disabled or when a Button or Toggle on target is not interactable
 * or is disabled. Start resolves target and looks up those controls.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DG.Tweening;


[DisallowMultipleComponent]
public class UITouchScale : MonoBehaviour, IPointerDownHandler, IPointerClickHandler, IPointerUpHandler
{
    /// <summary>
    /// Transform that is animated and checked for a Button or Toggle; Start sets it to this
    /// transform when empty.
    /// </summary>
    public Transform target;

    /// <summary>
    /// True gives a uniform pulse; false gives a squash and stretch.
    /// </summary>
    public bool onlyScale = false;

    private Button m_btn;
    private Toggle m_Toggle;

    public UnityEngine.Events.UnityEvent onTouchDown;
    public UnityEngine.Events.UnityEvent onTouchUp;
    public UnityEngine.Events.UnityEvent onTouchClick;

    public bool downPlaySound = false;
    /// <summary>
    /// Used as a fraction of baseScale in onlyScale mode, and added to or subtracted from each axis
    /// otherwise.
    /// </summary>
    public float changeScale = 0.14f;      //默认放大
    public float during = 0.5f;     //默认0.5秒比较合理，不用修改
    public bool animable = true;         //动画开关
    /// <summary>
    /// Animations start from and return to this fixed value, not the target's current scale, so it
    /// has to match the target's resting scale.
    /// </summary>
    public Vector3 baseScale = Vector3.one;        //起始Scale
    public string clickSound = "UI/button_common";

    void Start()
    {
        if (!target)
        {
            target = transform;
        }
        m_btn = target.GetComponent<Button>();
        m_Toggle = target.GetComponent<Toggle>();
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if (CheckEnable())
        {
            onTouchDown.Invoke();
            if (animable)
            {
                Anim();
            }
            if (downPlaySound)
            {
                if (!string.IsNullOrEmpty(this.clickSound))
                {
                    AudioManager.Instance.PlaySoundEffect(clickSound);
                }
            }
        }
    }

    /// <summary>
    /// Up时间快于Click事件
    /// </summary>
    public void OnPointerUp(PointerEventData eventData)
    {
        if (CheckEnable())
        {
            onTouchUp.Invoke();
        }
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (CheckEnable())
        {
            // Exactly one of pointer down or click plays the sound.
            if (!downPlaySound)
            {
                if (!string.IsNullOrEmpty(this.clickSound))
                {
                    AudioManager.Instance.PlaySoundEffect(clickSound);
                }
            }
            onTouchClick.Invoke();
        }
    }

    private bool CheckEnable()
    {
        if (!this.enabled)
        {
            return false;
        }

        if (m_Toggle != null)
        {
            // Either control failing its check blocks every handler.
            if (!m_Toggle.IsInteractable() || !m_Toggle.enabled)
            {
                return false;
            }
        }

        if (m_btn != null)
        {
            if (!m_btn.IsInteractable() || !m_btn.enabled)
            {
                return false;
            }
        }

        return true;
    }



    public void Anim()
    {
        if (onlyScale)
        {
            Sequence showObj = DOTween.Sequence();
            // For example, with baseScale 1 and changeScale 0.14, it grows to 1.14 over 0.25 s and
            // returns over 0.25 s.
            showObj.Append(target.DOScale(this.baseScale * (1 + changeScale), during / 2));
            showObj.Append(target.DOScale(new Vector3(this.baseScale.x, this.baseScale.y, this.baseScale.z), during / 2));
            showObj.Play();
        }
        else
        {
            Sequence showObj = DOTween.Sequence();
            // A positive product means x and y have the same sign: x widens while y narrows, then
            // the reverse. Otherwise the same offset goes on both axes, which still opposes their
            // magnitudes when one is negative; (-1,1) goes to (-1.14,0.86), then (-0.86,1.14).
            if (baseScale.x * baseScale.y > 0)
            {
                showObj.Append(target.DOScale(new Vector3(this.baseScale.x + changeScale, this.baseScale.y - changeScale, this.baseScale.z), during / 4));
                showObj.Append(target.DOScale(new Vector3(this.baseScale.x - changeScale, this.baseScale.y + changeScale, this.baseScale.z), during / 4));
            }
            else
            {
                showObj.Append(target.DOScale(new Vector3(this.baseScale.x - changeScale, this.baseScale.y - changeScale, this.baseScale.z), during / 4));
                showObj.Append(target.DOScale(new Vector3(this.baseScale.x + changeScale, this.baseScale.y + changeScale, this.baseScale.z), during / 4));
            }
            // Settles over during/3, so the whole squash takes 5/6 of during, about 0.42 s at 0.5.
            showObj.Append(target.DOScale(new Vector3(this.baseScale.x, this.baseScale.y, this.baseScale.z), during / 3));
            showObj.Play();
        }
    }
}
