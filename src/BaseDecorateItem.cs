/*
 * Collects child parts in Awake for other code: the StickerContainer transform, the first
 * RenderTexturePainter among the children, and the SpriteRenderers on the BaseDisplay and Pattern
 * children.
 */
using UnityEngine;
using DG.Tweening;
using Spine.Unity;

public class BaseDecorateItem : MonoBehaviour
{
	[HideInInspector]
	public Transform stickerContainer;
	[HideInInspector]
	public RenderTexturePainter mainPaint;
	[HideInInspector]
	public SpriteRenderer baseDisplay;
	[HideInInspector]
	public SpriteRenderer pattern;
    [Header("背景颜色插槽(可选)")]
    public Bone2D.Slot colorSlot;
    [Header("底纹插槽(可选)")]
    public Bone2D.Slot patternSlot;
    public Bone2D.Slot stickerSlot;

	void Awake(){
		stickerContainer = transform.Find ("StickerContainer");
		mainPaint = transform.GetComponentInChildren<RenderTexturePainter> ();
		// If either child is missing, Find returns null and the GetComponent call throws.
		baseDisplay = transform.Find ("BaseDisplay").GetComponent<SpriteRenderer> ();
		pattern = transform.Find ("Pattern").GetComponent<SpriteRenderer> ();

    }

	void Start ()
    {

	}
	

}
