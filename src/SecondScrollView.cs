/*
 * Drives a secondary panel's close button and dimming mask with DOTween. The close button pops in,
 * and clicking it asks the game UI controller to hide the second bar while the button bounces and
 * shrinks away. Show and Hide fade the child named Mask in and out, and both do nothing if there
 * is no such child.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class SecondScrollView : MonoBehaviour
{
    public RectTransform content;

    public RectTransform closeBtn;

    private Image _maskImage;

    // Use this for initialization
    void Start()
    {
        UITouchScale touchScale = closeBtn.GetComponent<UITouchScale>();
        if (touchScale)
        {
            touchScale.onTouchClick.AddListener(OnCloseClick);
        }

        Transform mask = transform.Find("Mask");
        if (mask)
        {
            _maskImage = mask.GetComponent<Image>();
        }
    }

    public void CloseBtnAnimation()
    {
        closeBtn.gameObject.SetActive(true);

        closeBtn.DOScale(1.2f, 0.2f)
            .SetEase(Ease.InOutSine)
            .OnComplete(() =>
            {
                closeBtn.DOScale(1f, 0.2f);
            });
    }

    void OnCloseClick()
    {
        // The 0.3 s delay applies to the first bounce. The button is deactivated only after it
        // shrinks to zero, while HideSecondBar runs at once.
        closeBtn.DOScale(1.2f, 0.2f)
            .SetEase(Ease.InOutSine)
            .OnComplete(() =>
            {
                closeBtn.DOScale(0, 0.5f)
                    .OnComplete(() =>
                    {
                        closeBtn.gameObject.SetActive(false);
                    });
            }).SetDelay(0.3f);

        
        GamePageManager.gamePageInstance.baseGameUIController.HideSecondBar();
    }

    public void Show(float delay)
    {
        if (_maskImage != null)
        {
            // The mask is reset to clear black so each Show fades from transparent to 40% opacity.
            _maskImage.color = new Color(0f, 0f, 0f, 0f);
            _maskImage.gameObject.SetActive(true);
            _maskImage.DOFade(0.4f, 0.3f).SetDelay(delay);
        }
    }

    public void Hide()
    {
        if (_maskImage != null)
        {
            _maskImage.DOFade(0f, 0.5f)
                .OnComplete(() =>
                {
                    _maskImage.gameObject.SetActive(false);
                });
        }
    }
}
