/*
 * A per-instance version of the page manager's preloader, plus loading helpers. StartPreLoad runs
 * one LoadAsset coroutine per entry in preLoadTextures and fills this object's own loadedSprite
 * and loadedTexture2D. The coroutine that brings m_loadIndex to m_loadTotal waits 0.1 s and calls
 * PreLoadComplete, which sets isPreloaded and raises OnPreloaded. OnDestroy frees what these
 * dictionaries hold. LoadSpriteAndReplace, LoadTexture and DelayCallBack are coroutines for
 * subclasses to start.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BaseView : MonoBehaviour
{
    /// <summary>
    /// Owned by this instance, unlike the static dictionaries in BasePageManager, and emptied in
    /// OnDestroy.
    /// </summary>
    public Dictionary<string, Sprite> loadedSprite = new Dictionary<string, Sprite>();
    public Dictionary<string, Texture2D> loadedTexture2D = new Dictionary<string, Texture2D>();

    /// <summary>Preload path
    /// |StreamminAssets
    /// |Resources
    /// </summary>
    [Header("预加载的资源")]
    public BasePageManager.Asset[] preLoadTextures;
    int m_loadIndex = 0, m_loadTotal = 0;

    bool m_IsPreLoaded;
    public bool isPreloaded
    {
        get
        {
            return m_IsPreLoaded;
        }
    }
    /// <summary>
    /// Raised once preloading finishes. Subscribe before StartPreLoad, because an empty list raises
    /// it inside that call.
    /// </summary>
    public event Action OnPreloaded;

    #region Preload
    public virtual void StartPreLoad()
    {
        if (preLoadTextures != null && preLoadTextures.Length > 0)
        {
            m_loadTotal = preLoadTextures.Length;
            foreach (var asset in preLoadTextures)
                StartCoroutine(LoadAsset(asset));
        }
        else
        {
            PreLoadComplete();
        }
    }

    /// <summary>
    /// Follows the same rules as BasePageManager.LoadAsset, except that the cache flag is ignored
    /// and everything goes into this instance's dictionaries.
    /// </summary>
    IEnumerator LoadAsset(BasePageManager.Asset asset)
    {
        if (asset.folder == BasePageManager.AssetPath.Resources)
        {
            switch (asset.type)
            {
                case BasePageManager.AssetType.Sprite:
                    if (!loadedSprite.ContainsKey(asset.path))
                    {
                        var rr = Resources.LoadAsync<Sprite>(asset.path);
                        yield return rr;
                        if (rr.isDone) loadedSprite[asset.path] = rr.asset as Sprite;
                    }
                    break;

                case BasePageManager.AssetType.Texture2D:
                    if (!loadedTexture2D.ContainsKey(asset.path))
                    {
                        var rr = Resources.LoadAsync<Texture2D>(asset.path);
                        yield return rr;
                        if (rr.isDone) loadedTexture2D[asset.path] = rr.asset as Texture2D;
                    }
                    break;

                case BasePageManager.AssetType.Sprites:
                    // Sprites go under path + "/" + name, and the first sprite's texture goes
                    // under the bare path, which is also the key that marks the sheet as loaded.
                    if (!loadedTexture2D.ContainsKey(asset.path))
                    {
                        var sprites = Resources.LoadAll<Sprite>(asset.path);
                        for (int j = 0; j < sprites.Length; j++)
                        {
                            loadedSprite[asset.path + "/" + sprites[j].name] = sprites[j];
                        }
                        if (sprites.Length > 0)
                            loadedTexture2D[asset.path] = sprites[0].texture;
                    }
                    break;
            }
            m_loadIndex++;

        }
        else
        {
            bool check = true;
            if (asset.type == BasePageManager.AssetType.Texture2D)
            {
                if (loadedTexture2D.ContainsKey(asset.path)) check = false;
            }
            else if (asset.type == BasePageManager.AssetType.Sprite)
            {
                if (loadedSprite.ContainsKey(asset.path)) check = false;
            }

            if (check)
            {
                var www = new WWW(ResManager.streamingAssetPath + asset.path);
                yield return www;
                if (string.IsNullOrEmpty(www.error))
                {
                    switch (asset.type)
                    {
                        case BasePageManager.AssetType.Texture2D:
                        case BasePageManager.AssetType.Sprite:
                            Texture2D tex = null;
                            if (asset.readable) tex = www.texture;
                            else tex = www.textureNonReadable;
                            tex.wrapMode = asset.warpMode == BasePageManager.Wrap.Clamp ? TextureWrapMode.Clamp : TextureWrapMode.Repeat;
                            tex.filterMode = FilterMode.Bilinear;
                            // The texture is kept for Sprite entries too, so OnDestroy releases it
                            // through loadedTexture2D.
                            loadedTexture2D[asset.path] = tex;
                            if (asset.type == BasePageManager.AssetType.Sprite)
                            {
                                var sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), asset.pivot, 100, 0, asset.meshType);
                                loadedSprite[asset.path] = sprite;
                            }
                            break;
                    }
                }
                else
                {
                    // The failed entry still counts toward m_loadTotal, so preloading can finish
                    // without it.
                    print(www.error);
                }
                www.Dispose();
            }
            m_loadIndex++;
        }

        if (m_loadIndex == m_loadTotal)
        {
            yield return new WaitForSeconds(0.1f);
            PreLoadComplete();
        }
        else
            yield return new WaitForEndOfFrame();
    }

    protected virtual void PreLoadComplete()
    {
        m_IsPreLoaded = true;
        if (OnPreloaded != null) OnPreloaded();
    }
    #endregion
    #region Destroy
    protected virtual void OnDestroy()
    {
        foreach (var s in loadedSprite.Values)
        {
            if (s != null)
            {
                if (s.textureRect.width == s.texture.width && s.textureRect.height == s.texture.height)
                {
                    BasePageManager.FreeAsset(s);
                }
            }
        }
        foreach (var t in loadedTexture2D.Values)
        {
            if (t != null)
            {
                BasePageManager.FreeAsset(t);
            }
        }
        loadedSprite.Clear();
        loadedTexture2D.Clear();
    }
    #endregion

    /// <summary>
    /// Downloads url under ResManager.streamingAssetPath into a new full-rect sprite centred at
    /// (0.5, 0.5) and sets it on sr, which may be null. callBack receives the texture, or null when
    /// the download fails.
    /// </summary>
    protected IEnumerator LoadSpriteAndReplace(string url, SpriteRenderer sr, Action<Texture2D> callBack = null)
    {
        var www = new WWW(ResManager.streamingAssetPath + url);
        yield return www;

        if (www.isDone)
        {
            // The old sprite is removed before the error check, so a failed download leaves sr
            // with no sprite. An unpacked sprite that has a texture is destroyed immediately
            // together with that texture; a packed one is only detached.
            if (sr)
            {
                if (sr.sprite && !sr.sprite.packed && sr.sprite.texture)
                {
                    DestroyImmediate(sr.sprite.texture, false);
                    DestroyImmediate(sr.sprite, false);
                }
                else
                {
                    sr.sprite = null;
                }
            }

            if (www.error == null || www.error.Length == 0)
            {
                var tex = www.textureNonReadable ;
                tex.wrapMode = TextureWrapMode.Clamp;
                if(sr) sr.sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), Vector2.one * 0.5f, 100, 0, SpriteMeshType.FullRect);
                tex.name = url;
                if(callBack != null) callBack(tex);
            }
            else
            {
                if(callBack != null) callBack(null);
            }
        }
        www.Dispose();
    }

    /// <summary>
    /// Works like LoadSpriteAndReplace but hands back only the clamped, non-readable texture;
    /// nothing here stores or frees it.
    /// </summary>
    protected IEnumerator LoadTexture(string url, Action<Texture2D> callBack = null)
    {
        var www = new WWW(ResManager.streamingAssetPath + url);
        yield return www;

        if (www.isDone)
        {
            if (www.error == null || www.error.Length == 0)
            {
                var tex = www.textureNonReadable;
                tex.wrapMode = TextureWrapMode.Clamp;
                tex.name = url;
                if (callBack != null) callBack(tex);
            }
            else
            {
                if (callBack != null) callBack(null);
            }
        }
        www.Dispose();
    }

    /// <summary>
    /// Waits delay seconds in scaled time, so a zero timeScale holds callBack back; SetToolDone and
    /// PlayParticle use it for their timed steps.
    /// </summary>
    protected IEnumerator DelayCallBack(float delay, Action callBack)
    {
        yield return new WaitForSeconds(delay);
        if (callBack != null) callBack();
    }
}
