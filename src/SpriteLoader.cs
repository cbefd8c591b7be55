using UnityEngine;
using System.Collections;
using System;
using UnityEngine.UI;

public class SpriteLoader : UnityEngine.Object
{

    /// <summary>
    /// Chooses the source. Resources loads by resource path, while StreamingAssets appends url
    /// directly to ResManager.streamingAssetPath and downloads the result.
    /// </summary>
    public enum ResourceType
    {
        Resources,
        StreamingAssets
    }

    /// <summary>
    /// Returns null when no Texture2D exists at url in Resources.
    /// </summary>
    public static Sprite LoadSprite(string url)
    {
        Texture2D tex = Resources.Load<Texture2D>(url);
        if (tex != null)
            return Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), Vector2.one * 0.5f);
        return null;
    }

    public static IEnumerator LoadTexture(ResourceType type, string url, GameObject gameObject, Action callBack = null)
    {
        SpriteRenderer sr = gameObject.GetComponent<SpriteRenderer>();
        // Without a SpriteRenderer the coroutine ends at once, and callBack is never invoked.
        if (sr == null) yield break;

        if (type == ResourceType.Resources)
        {

            Texture2D tex = Resources.Load<Texture2D>(url);

            if (tex != null)
                sr.sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), Vector2.one * 0.5f);
            // callBack runs even when the texture was missing, which leaves the previous sprite in
            // place.
            if (callBack != null)
                callBack();
        }
        else if (type == ResourceType.StreamingAssets)
        {
            WWW www = new WWW(ResManager.streamingAssetPath + url);

            yield return www;

            // On a failed download the current sprite is kept, but callBack still runs.
            if (string.IsNullOrEmpty(www.error))
            {
                // A sprite that an earlier load made is freed with its texture.
                if (sr.sprite != null && sr.sprite.texture.GetInstanceID() < 0)
                {
                    DestroyImmediate(sr.sprite.texture, false);
                    DestroyImmediate(sr.sprite, false);
                }
                Texture2D tex = www.textureNonReadable;
                sr.sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), Vector2.one * 0.5f);
            }
            if (callBack != null)
                callBack();
            // The request is disposed only after callBack returns, so the callback runs while it
            // still exists.
            www.Dispose();
        }
    }

    public static IEnumerator LoadTexture(ResourceType type, string url, Image image, Action callBack = null)
    {

        if (type == ResourceType.Resources)
        {
            Texture2D tex = Resources.Load<Texture2D>(url);

            if (tex != null)
                image.sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), Vector2.one * 0.5f);
            if (callBack != null)
                callBack();
        }
        else if (type == ResourceType.StreamingAssets)
        {
            WWW www = new WWW(ResManager.streamingAssetPath + url);

            yield return www;

            if (string.IsNullOrEmpty(www.error))
            {
                // Any current sprite that has a texture is destroyed together with that texture
                // before the new sprite is assigned, whichever load created it.
                if (image.sprite != null && image.sprite.texture != null)
                {
                    DestroyImmediate(image.sprite.texture, false);
                    DestroyImmediate(image.sprite, false);
                }

                Texture2D tex = www.textureNonReadable;
                image.sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), Vector2.one * 0.5f);
            }
            if (callBack != null)
                callBack();
            www.Dispose();
        }
    }

    public static IEnumerator LoadTexture(ResourceType type, string url, Action<Sprite> callBack = null)
    {

        if (type == ResourceType.Resources)
        {
            Texture2D tex = Resources.Load<Texture2D>(url);
            Sprite sprite = null;
            if (tex != null)
                sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), Vector2.one * 0.5f);
            // The callback always runs and receives null when the texture was not found.
            if (callBack != null)
                callBack(sprite);
        }
        else if (type == ResourceType.StreamingAssets)
        {
            WWW www = new WWW(ResManager.streamingAssetPath + url);

            yield return www;

            Sprite sprite = null;

            if (string.IsNullOrEmpty(www.error))
            {
                Texture2D tex = www.textureNonReadable;
                sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), Vector2.one * 0.5f);
            }
            // On a download error the callback receives null.
            if (callBack != null)
                callBack(sprite);
            www.Dispose();
        }
    }

    public static IEnumerator LoadTexture(ResourceType type, string url, Action<Texture2D> callBack = null)
    {

        if (type == ResourceType.Resources)
        {
            Texture2D tex = Resources.Load<Texture2D>(url);
            // This overload calls back only on success; a missing texture or a failed download
            // produces no call at all.
            if (tex != null && callBack != null)
                callBack(tex);
        }
        else if (type == ResourceType.StreamingAssets)
        {
            WWW www = new WWW(ResManager.streamingAssetPath + url);

            yield return www;

            if (string.IsNullOrEmpty(www.error))
            {
                Texture2D tex = www.textureNonReadable;
                if (callBack != null)
                    callBack(tex);
            }
            www.Dispose();
        }
    }
}
