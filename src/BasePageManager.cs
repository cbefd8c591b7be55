/*
 * Preloads the images listed in preLoadTextures into static dictionaries shared by every instance.
 * The "loaded" pair is emptied whenever an instance is destroyed; the "cached" pair is emptied
 * only by DestroyCached. StartPreLoad starts one LoadAsset coroutine per entry, so all of them run
 * together. Every handled or skipped entry bumps m_loadIndex, and the coroutine that reaches
 * m_loadTotal waits 0.1 s and calls PreLoadComplete, which starts bgMusic. Entries come from
 * Resources or from a file under ResManager.streamingAssetPath, and FreeAsset picks how each one
 * is released.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BasePageManager : MonoBehaviour
{
    public static Dictionary<string, Sprite> loadedSprite = new Dictionary<string, Sprite>();

    public static Dictionary<string, Texture2D> loadedTexture2D = new Dictionary<string, Texture2D>();

    public static Dictionary<string, Sprite> cachedSprite = new Dictionary<string, Sprite>();

    public static Dictionary<string, Texture2D> cachedTexture2D = new Dictionary<string, Texture2D>();

    public static Dictionary<string,object> sharedData = new Dictionary<string, object>();

    public AudioClip bgMusic;

    /// <summary>Preload path
    /// |StreamminAssets
    /// |Resources
    /// </summary>
    [Header("预加载的资源")]
    public Asset[] preLoadTextures;
    /// <summary>
    /// m_loadTotal is set when preloading starts, and m_loadIndex counts the entries handled so
    /// far. Coroutines share the main thread, so the increments never race.
    /// </summary>
    int m_loadIndex = 0, m_loadTotal = 0;

    bool m_preLoaded;

    public DynamicAsset[] dynamicAssets;

    public bool preLoaded
    {
        get
        {
            return m_preLoaded;
        }
    }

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

    public void AddPreloadAssets(List<Asset> assets)
    {
        // The given list is changed in place, with the current entries appended after the new
        // ones: list [A, B] with preLoadTextures [C] becomes [A, B, C]. preLoadTextures must not
        // be null here. Call this before StartPreLoad, which reads the array length once.
        assets.AddRange(preLoadTextures);
        preLoadTextures = assets.ToArray();
    }

    IEnumerator LoadAsset(Asset asset)
    {
        // Only Resources is tested, so any other folder value takes the StreamingAssets branch.
        if (asset.folder == AssetPath.Resources)
        {
            switch (asset.type)
            {
                case AssetType.Sprite:
                    // cache chooses the pair that DestroyCached frees rather than the pair
                    // DestroyLoaded frees. A path already present is skipped but still counts
                    // toward completion.
                    if(asset.cache)
                    {
                        if(!cachedSprite.ContainsKey(asset.path))
                        {
                            var rr = Resources.LoadAsync<Sprite>(asset.path);
                            yield return rr;
                            if(rr.isDone) cachedSprite[asset.path] = rr.asset as Sprite;
                        }
                    }
                    else if(!loadedSprite.ContainsKey(asset.path))
                    {
                        var rr = Resources.LoadAsync<Sprite>(asset.path);
                        yield return rr;
                        if (rr.isDone) loadedSprite[asset.path] = rr.asset as Sprite;
                    }
                    break;

                case AssetType.Texture2D:
                    if (asset.cache)
                    {
                        if (!cachedTexture2D.ContainsKey(asset.path))
                        {
                            var rr = Resources.LoadAsync<Texture2D>(asset.path);
                            yield return rr;
                            if (rr.isDone) cachedTexture2D[asset.path] = rr.asset as Texture2D;
                        }
                    }
                    else if (!loadedTexture2D.ContainsKey(asset.path))
                    {
                        var rr = Resources.LoadAsync<Texture2D>(asset.path);
                        yield return rr;
                        if (rr.isDone) loadedTexture2D[asset.path] = rr.asset as Texture2D;
                    }
                    break;

                // Loads every sprite under the path at once and stores each under path + "/" + its
                // name, so "ui/icons" with sprite "star" gives "ui/icons/star". The first sprite's
                // texture is stored under the bare path, and that key is what marks the sheet as
                // already loaded.
                case AssetType.Sprites:
                    if (asset.cache)
                    {
                        if(!cachedTexture2D.ContainsKey(asset.path))
                        {
                            var sprites = Resources.LoadAll<Sprite>(asset.path);
                            for(int j = 0; j < sprites.Length; j++)
                            {
                                cachedSprite[asset.path + "/" + sprites[j].name] = sprites[j];
                            }
                            if (sprites.Length > 0)
                                cachedTexture2D[asset.path] = sprites[0].texture;
                        }
                    }
                    else if(!loadedTexture2D.ContainsKey(asset.path))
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
            // For Texture2D and Sprite entries, a key already present in the chosen dictionary
            // skips the download; any other type is always fetched.
            bool check = true;
            if(asset.cache)
            {
                if(asset.type == AssetType.Texture2D)
                {
                    if (cachedTexture2D.ContainsKey(asset.path)) check = false;
                }
                else if(asset.type == AssetType.Sprite)
                {
                    if (cachedSprite.ContainsKey(asset.path)) check = false;
                }
            }
            else
            {
                if (asset.type == AssetType.Texture2D)
                {
                    if (loadedTexture2D.ContainsKey(asset.path)) check = false;
                }
                else if (asset.type == AssetType.Sprite)
                {
                    if (loadedSprite.ContainsKey(asset.path)) check = false;
                }
            }

            if(check)
            {
                var www = new WWW(ResManager.streamingAssetPath + asset.path);
                yield return www;
                if (string.IsNullOrEmpty(www.error))
                {
                    switch (asset.type)
                    {
                        case AssetType.Texture2D:
                        case AssetType.Sprite:
                            Texture2D tex = null;
                            if (asset.readable) tex = www.texture;
                            else tex = www.textureNonReadable;
                            // Clamp maps to Clamp, and every other Wrap value maps to Repeat.
                            tex.wrapMode = asset.warpMode == Wrap.Clamp ? TextureWrapMode.Clamp : TextureWrapMode.Repeat;
                            tex.filterMode = FilterMode.Bilinear;
                            if (asset.cache)
                            {
                                // The texture is stored for Sprite entries too, so freeing the
                                // texture dictionary also releases the sprite's texture.
                                cachedTexture2D[asset.path] = tex;
                            }
                            else
                            {
                                loadedTexture2D[asset.path] = tex;
                            }
                            if (asset.type == AssetType.Sprite)
                            {
                                // The sprite covers the whole texture at 100 pixels per unit with
                                // the entry's pivot and mesh type; because it spans the full
                                // texture, the destroy methods free it as well.
                                var sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), asset.pivot, 100, 0, asset.meshType);
                                if (asset.cache)
                                {
                                    cachedSprite[asset.path] = sprite;
                                }
                                else
                                {
                                    loadedSprite[asset.path] = sprite;
                                }
                            }
                            break;
                    }
                }
                else 
                {
                    // A failed download is only printed; the entry still counts, so preloading
                    // finishes without it.
                    print(www.error);
                }
                www.Dispose();
            }
            m_loadIndex++;
        }

        // The coroutine whose increment reaches the total ends preloading: with 3 entries, the
        // third to finish sees 3 == 3, waits 0.1 s and calls PreLoadComplete once, while the
        // earlier ones simply end.
        if (m_loadIndex == m_loadTotal)
        {
            yield return new WaitForSeconds(0.1f);
            PreLoadComplete();
        }
        else
            yield return new WaitForEndOfFrame();
    }

    /// <summary>
    /// Subclasses override this to act once every entry has been handled; this base version starts
    /// bgMusic through AudioManager when one is assigned.
    /// </summary>
    protected virtual void PreLoadComplete()
    {
        if (bgMusic)
        {
            AudioManager.Instance.PlayBgMusic(bgMusic, true);
        }
    }

    protected virtual void displayPreLoadTextures()
    {
        
    }
    #endregion
    #region Destroy
    protected virtual void OnDestroy()
    {
        // Destroying any instance empties the static loaded pair for all instances; the cached
        // pair survives.
        DestroyLoaded();
    }
    
    public void DestroyLoaded()
    {
        foreach (var s in loadedSprite.Values)
        {
            if (s != null)
            {
                // Only sprites that span their whole texture are freed; atlas sub-sprites are
                // left, with their texture freed through the texture dictionary.
                if (s.textureRect.width == s.texture.width && s.textureRect.height == s.texture.height)
                {
                    FreeAsset(s);
                }
            }
        }
        // Textures are freed after the sprites, which also covers atlas textures whose sub-sprites
        // were left alone above.
        foreach (var t in loadedTexture2D.Values)
        {
            if (t != null)
            {
                FreeAsset(t);
            }
        }
        loadedSprite.Clear();
        loadedTexture2D.Clear();
    }

    public void DestroyCached()
    {
        foreach(var s in cachedSprite.Values)
        {
            if(s != null)
            {
                if(s.textureRect.width == s.texture.width && s.textureRect.height == s.texture.height)
                {
                    FreeAsset(s);
                }
            }
        }

        foreach(var t in cachedTexture2D.Values)
        {
            if(t != null)
            {
                FreeAsset(t);
            }
        }

        cachedSprite.Clear();
        cachedTexture2D.Clear();
    }

    /// <summary>
    /// Unloads an asset loaded from Resources (loaded from a file, so its id is positive) and
    /// destroys a texture or sprite made at run time.
    /// </summary>
    public static void FreeAsset(UnityEngine.Object asset)
    {
        if (asset.GetInstanceID() > 0) Resources.UnloadAsset(asset);
        else DestroyImmediate(asset);
    }
    #endregion

    [Serializable]
    public class Asset
    {
        public string path;
        public AssetPath folder;
        public AssetType type;
        public SpriteMeshType meshType;
        public bool readable;
        public bool cache;
        public Wrap warpMode;
        public Vector2 pivot = Vector2.one * 0.5f;

    }

    public enum Wrap {Clamp, Repeat}

    public enum AssetPath {StreamingAssets, Resources }
    public enum AssetType { Sprite, Texture2D, Sprites}
}
