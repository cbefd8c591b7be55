/*
 * Check-list popup that starts its five step images hidden at zero scale and adds a book
 * background sprite to the base preload list, then puts that sprite on bg once preloading is done.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CheckListPopup : BasePopUp
{
    public Image bg;
    [Header("完成")]
    public Image step1;
    public Image step2;
    public Image step3;
    public Image step4;
    public Image step5;

    /// <summary>
    /// The openBook entry is added before base.Start is returned, so Unity runs the base coroutine
    /// with it loaded alongside the inspector assets.
    /// </summary>
    protected override IEnumerator Start()
    {
        if (step1)
            step1.transform.localScale = Vector3.zero;
        if (step2)
            step2.transform.localScale = Vector3.zero;
        if (step3)
            step3.transform.localScale = Vector3.zero;
        if (step4)
            step4.transform.localScale = Vector3.zero;
        if (step5)
            step5.transform.localScale = Vector3.zero;
        List<BasePageManager.Asset> assets =new List<BasePageManager.Asset>(preLoadTextures);
        BasePageManager.Asset openBook = new BasePageManager.Asset();
        openBook.path = "comm/openBook.png";
        openBook.type = BasePageManager.AssetType.Sprite;
        openBook.meshType = SpriteMeshType.FullRect;
        openBook.pivot = Vector2.one * 0.5f;
        assets.Add(openBook);
        preLoadTextures = assets.ToArray();
        return base.Start();
    }

    protected override void OnStart()
    {
        base.OnStart();
        // The key is filled by the preload added in Start, because OnStart runs only after every
        // preload has been counted.
        bg.sprite = loadedSprite["comm/openBook.png"];
    }

    protected override void OnShow()
    {
        base.OnShow();
    }
}
