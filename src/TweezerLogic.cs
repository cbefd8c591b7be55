/*
 * Shows the item the tweezer is holding in a single UI Image. The SpriteRenderer and Image
 * overloads first copy the source's rotation and material, then pass its sprite to
 * AddItem(Sprite), which makes the image visible with that sprite. The overloads that take a scale
 * then tween the image to that factor times the scale cached in Start. ClearItem hides the item by
 * removing its sprite and making it transparent; the object stays active.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class TweezerLogic : MonoBehaviour
{
    public Image tweezerItemImage;
    /// <summary>
    /// Scale of the image when Start ran, and the base for every scaled AddItem. Before Start it is
    /// the zero vector, so a scaled AddItem called earlier would tween to zero.
    /// </summary>
    Vector3 m_scale;
    // Use this for initialization
    void Start()
    {
        m_scale = tweezerItemImage.transform.localScale;
        ClearItem();
    }

    public void AddItem(SpriteRenderer render,float scale)
    {
        this.tweezerItemImage.transform.rotation = render.transform.rotation;
        this.tweezerItemImage.material = render.material;
        AddItem(render.sprite,scale, true);
    }

    public void AddItem(Image img, float scale)
    {
        this.tweezerItemImage.transform.rotation = img.transform.rotation;
        this.tweezerItemImage.material = img.material;
        AddItem(img.sprite, scale, true);
    }

    public void AddItem(Sprite spr,float scale,bool animation = true)
    {
        AddItem(spr);
        float time = 0.5f;
        // With animation false the duration is 0, so the scale jumps at once. The SpriteRenderer
        // and Image overloads always pass true.
        if(!animation)
        {
            time = 0.0f;
        }
        // The target is the image's starting scale times the factor, so repeated calls do not
        // compound: with a localScale of 1 and a scale of 0.8, every call goes to 0.8.
        tweezerItemImage.rectTransform.DOScale(m_scale * scale, time);
    }

    public void AddItem(SpriteRenderer render)
    {
        this.tweezerItemImage.transform.rotation = render.transform.rotation;
        this.tweezerItemImage.material = render.material;
        AddItem(render.sprite);
    }

    public void AddItem(Image img)
    {
        this.tweezerItemImage.transform.rotation = img.transform.rotation;
        this.tweezerItemImage.material = img.material;
        AddItem(img.sprite);
    }

    public void AddItem(Sprite spr)
    {
        Vector2 size = tweezerItemImage.rectTransform.sizeDelta;
        tweezerItemImage.gameObject.SetActive(true);
        tweezerItemImage.sprite = spr;
        // SetNativeSize resizes the rect to the sprite's pixel size, replacing any earlier
        // sizeDelta. A scale tween then applies on top of that size.
        tweezerItemImage.SetNativeSize();
        // White shows the sprite in its own colors and undoes the Color.clear that ClearItem
        // leaves.
        tweezerItemImage.color = Color.white;

    }

    public void ClearItem()
    {
        tweezerItemImage.sprite = null;
        // Only transparency hides the image here. AddItem(Sprite) restores it by setting the color
        // to white.
        tweezerItemImage.color = Color.clear;
    }
	
}
