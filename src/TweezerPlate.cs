/*
 * Slides a tray in and out along its anchored x axis and scatters sprites into its Images. Show
 * and Hide play a sound, kill any tween still running on the rect, and ease to endPosX or
 * startPosX over 0.5 s. Hide deactivates the object after its callback runs. Awake deactivates it
 * at once, so the tray stays unseen until Show. AddSpriteToPlate fills the first Image with no
 * sprite, and ClearAllSprite empties them all so they can be filled again.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System;

public class TweezerPlate : MonoBehaviour
{

    /// <summary>
    /// Anchored x of the hidden position, where Hide ends. endPosX is the shown position, where
    /// Show ends.
    /// </summary>
    public int startPosX = 190;
    public int endPosX = -180;

    RectTransform _rectTransform;

    void Awake()
    {
        this.gameObject.SetActive(false);
        _rectTransform = GetComponent<RectTransform>();
    }

    void Start()
    {
    }

    public void Show(Action callback = null)
    {
        AudioManager.Instance.PlaySoundEffect("UI/tray_in");
        this.gameObject.SetActive(true);
        // Killing without completing means an unfinished Hide's callback and deactivation never
        // run once Show takes over.
        _rectTransform.DOKill();
        _rectTransform.DOAnchorPosX(endPosX, 0.5f).SetEase(Ease.OutBack).OnComplete(()=>
            {
                if(callback != null)
                {
                    callback();
                }
            });
    }

    public void Hide(Action callback = null)
    {
        AudioManager.Instance.PlaySoundEffect("UI/tray_out");
        _rectTransform.DOKill();
        _rectTransform.DOAnchorPosX(startPosX, 0.5f).SetEase(Ease.InBack).OnComplete(() =>
        {
            if (callback != null)
            {
                callback();
            }
            // The callback runs while the tray is still active, and deactivation comes after it.
            this.gameObject.SetActive(false);
        });
    }

    public void AddToPlateAndHide(RectTransform item, Action callback)
    {
        // Setting parent keeps the item's world position. The tween then carries it from there to
        // the plate's anchor point before the tray hides.
        item.parent = _rectTransform;
        item.DOAnchorPos(Vector2.zero, 0.5f).OnComplete(() =>
            {
                Hide(callback);
            });
    }

    public void AddImageToPlate(Image img)
    {
        AddSpriteToPlate(img.transform.position, img.sprite);
    }

    public void AddSpriteRendererToPlate(SpriteRenderer render)
    {
        AddSpriteToPlate(render.transform.position, render.sprite);
    }

    public void AddSpriteToPlate(Vector3 position,Sprite spr)
    {
        // The array also holds an Image on the plate itself, if there is one. Each call fills at
        // most one empty Image in hierarchy order, and when none is empty the sprite is dropped.
        Image[] imageComps = GetComponentsInChildren<Image>();
        for (int i = 0; i < imageComps.Length; i++)
		{
			Image image = imageComps[i];
            if(image.sprite == null)
            {
                image.sprite = spr;
                image.color = Color.white;
                // The image starts at the source's world position. It then jumps once (power 30,
                // 0.5 s) to a random anchored spot with integer x from -30 to 29 and y from -10 to
                // 19, while spinning one full turn.
                image.transform.position = position;
                image.SetNativeSize();
                image.rectTransform.DOJumpAnchorPos(new Vector2(UnityEngine.Random.Range(-30, 30), UnityEngine.Random.Range(-10, 20)), 30.0f, 1, 0.5f);
                image.rectTransform.DORotate(new Vector3(0, 0, 360), 0.5f).SetRelative();
                break;
            }
		}
    }

    public void ClearAllSprite()
    {
        Image[] imageComps = GetComponentsInChildren<Image>();
        for (int i = 0; i < imageComps.Length; i++)
        {
            Image image = imageComps[i];
            // Transparent and sprite-less, every Image counts as free again for AddSpriteToPlate.
            image.color = Color.clear;
            image.sprite = null;
        }
    }
	
}
