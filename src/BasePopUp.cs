/*
 * Base behaviour for animated pop-up panels. On start it pauses the game, hides its content and
 * turns off input on it, fades in a backing mask, and waits for an optional view to finish
 * preloading. It then loads a list of textures and sprites into two caches before animating the
 * container in and firing the start and show events. Each preload runs as its own coroutine, and a
 * shared counter makes the last one to finish start the entrance. Close plays the reverse
 * animation, fires the close event, resumes the game and destroys the object, and OnDestroy frees
 * the cached assets and removes the message listeners added in Start.
 */
using DG.Tweening;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.Events;

public class BasePopUp : MonoBehaviour
{
    /// <summary>
    /// Chooses the entrance and exit: TopToCenter slides the container from anchored y 1200 down to
    /// 0 and back up, while Scale grows it from zero to one and shrinks it again, moving from and
    /// to scaleCenter when one is set.
    /// </summary>
    public enum AnimType
    {
        TopToCenter,
        Scale
    }

    [Header("预加载的资源")]
    public BaseView checkViewLoaded;
    /// <summary>
    /// Assets loaded between the opening wait and the entrance animation; each entry counts once
    /// toward m_loadTotal, cached or not.
    /// </summary>
    public BasePageManager.Asset[] preLoadTextures;
    /// <summary>
    /// Both caches are keyed by asset path; sprites from a sheet loaded as a group are keyed path +
    /// "/" + sprite name, so sprite a in sheet ui/x is stored under ui/x/a.
    /// </summary>
    public Dictionary<string, Sprite> loadedSprite = new Dictionary<string, Sprite>();
    public Dictionary<string, Texture2D> loadedTexture2D = new Dictionary<string, Texture2D>();
    /// <summary>
    /// Number of LoadAsset coroutines that have finished; it is compared with m_loadTotal to find
    /// the last one.
    /// </summary>
    private int m_loadIndex;
    private int m_loadTotal;
    public Graphic mask;             // 背景黑幕
    public bool DoFadeMask = true;
    public RectTransform container;  //动画控制根节点
    public Graphic[] animDisables;   //在进入动画过程中，需要禁用graphic
    public UnityEvent onStartEvent;  //在延时加载完所有资源后调用该事件
    public UnityEvent onShowEvent;   //ui弹出展示自己后调用该事件
    public UnityEvent onCloseEvent;  // ui 关闭前调用该事件
    [HideInInspector]
    public Transform scaleCenter;    //从屏幕的中心点开始放大动画里
    public AnimType animType = AnimType.Scale;
    /// <summary>
    /// World position of the container read in Start before anything moves it; the Scale entrance
    /// brings the container back here from scaleCenter.
    /// </summary>
    Vector3 m_ContainerPos;
    bool m_closing;

    /// <summary>
    /// Unity runs this as a coroutine. The container position must be read before the container is
    /// moved off screen or shrunk, and input on animDisables stays off until PreLoadComplete turns
    /// it back on after the entrance.
    /// </summary>
    protected virtual IEnumerator Start()
    {
        Messenger.DispatchEvent(Director.EVENT_PAUSE);//弹出ui后暂停游戏所有动画
        m_ContainerPos = container.position;
        foreach (var graphic in animDisables)//禁用按钮显示
        {
            if (graphic != null)
                graphic.raycastTarget = false;
        }
        if (mask != null)//黑幕透明度为0
            mask.color = new Color(0, 0, 0, 0);

        // The container is hidden by placing it 1200 units up or at zero scale until the entrance
        // animation brings it back.
        if (animType == AnimType.TopToCenter)//顶部到中心动画
            container.anchoredPosition = new Vector2(container.anchoredPosition.x, 1200);
        else container.localScale = Vector3.zero;
        // With DoFadeMask the mask reaches alpha 0.5 over 0.4 s before going on; without it the
        // mask stays clear until the close fade.
        if (mask != null && DoFadeMask)
            yield return mask.DOFade(0.5f, 0.4f).WaitForCompletion();
        if (animType == AnimType.TopToCenter)
            yield return new WaitForSeconds(0.1f);
        else yield return new WaitForSeconds(0.4f);//等待0.4s

        // Polled once per frame, so a view whose isPreloaded never turns true keeps this popup
        // hidden.
        if (checkViewLoaded)// 等待预加载贴图
        {
            while (!checkViewLoaded.isPreloaded)
                yield return new WaitForEndOfFrame();
        }
        StartPreLoad();
        // Listeners are added only after preloading starts; OnDestroy removes the same two.
        Messenger.AddListener("event_unlock_content", OnUnlockContents);
        Messenger.AddListener("event_unlock_level", OnUnlockLevels);
    }

    protected virtual void OnUnlockContents() { }

    protected virtual void OnUnlockLevels() { }

    /// <summary>
    /// Unlocks every ToolIconButton under icons, inactive ones included since true is passed; a
    /// null or destroyed icons does nothing.
    /// </summary>
    protected void UnlockToolIcons(Transform icons)
    {
        if (icons)
        {
            ToolIconButton[] toolIcons = icons.GetComponentsInChildren<ToolIconButton>(true);
            foreach (ToolIconButton t in toolIcons)
                t.Unlock(false);
        }
    }

    /// <summary>
    /// Starts one LoadAsset coroutine per entry, all running at once; with no entries it goes
    /// straight to PreLoadComplete. For three entries m_loadTotal is 3, and the coroutine whose
    /// increment brings m_loadIndex to 3 starts the entrance.
    /// </summary>
    public virtual void StartPreLoad()
    {
        if (preLoadTextures != null && preLoadTextures.Length > 0)
        {
            m_loadTotal = preLoadTextures.Length;
            foreach (BasePageManager.Asset a in preLoadTextures)
                StartCoroutine(LoadAsset(a));
        }
        else
            StartCoroutine(PreLoadComplete());
    }

    /// <summary>
    /// Loads one asset into the caches and increments m_loadIndex once whether the asset was
    /// loaded, already cached or failed, so the count can still reach m_loadTotal.
    /// </summary>
    IEnumerator LoadAsset(BasePageManager.Asset asset)
    {
        if (asset.folder == BasePageManager.AssetPath.Resources)
        {
            switch (asset.type)
            {
                case BasePageManager.AssetType.Texture2D:
                    // A path already in the cache skips the load but is still counted below.
                    if (!loadedTexture2D.ContainsKey(asset.path))
                    {
                        ResourceRequest rr = Resources.LoadAsync<Texture2D>(asset.path);
                        yield return rr;
                        if (rr.isDone)
                            loadedTexture2D[asset.path] = rr.asset as Texture2D;
                    }
                    break;
                case BasePageManager.AssetType.Sprite:
                    if (!loadedSprite.ContainsKey(asset.path))
                    {
                        ResourceRequest rr = Resources.LoadAsync<Sprite>(asset.path);
                        yield return rr;
                        if (rr.isDone)
                            loadedSprite[asset.path] = rr.asset as Sprite;
                    }
                    break;
                // A sheet is loaded synchronously with LoadAll; the first sprite's texture is
                // stored under the bare path, which is also the key that skips a repeat load.
                case BasePageManager.AssetType.Sprites:
                    if (!loadedTexture2D.ContainsKey(asset.path))
                    {
                        Sprite[] sprites = Resources.LoadAll<Sprite>(asset.path);
                        for (int i = 0; i < sprites.Length; i++)
                            loadedSprite[asset.path + "/" + sprites[i].name] = sprites[i];
                        if (sprites.Length > 0)
                            loadedTexture2D[asset.path] = sprites[0].texture;
                    }
                    break;
                default:
                    break;
            }
            m_loadIndex++;
        }
        else
        {
            // Only Texture2D and Sprite entries can be skipped as already cached; other types are
            // always fetched from the streaming assets path.
            bool check = true;
            if (asset.type == BasePageManager.AssetType.Texture2D)
            {
                if (loadedTexture2D.ContainsKey(asset.path))
                    check = false;
            }
            else if (asset.type == BasePageManager.AssetType.Sprite)
            {
                if (loadedSprite.ContainsKey(asset.path))
                    check = false;
            }
            if (check)
            {
                WWW www = new WWW(ResManager.streamingAssetPath + asset.path);//预加载texture 2d精灵图
                yield return www;
                if (www.error == null || www.error.Length == 0)
                {
                    switch (asset.type)
                    {
                        case BasePageManager.AssetType.Texture2D:
                        case BasePageManager.AssetType.Sprite:
                            Texture2D tex = null;

                            if (asset.readable)
                                tex = www.texture;
                            else tex = www.textureNonReadable;
                            tex.wrapMode = asset.warpMode == BasePageManager.Wrap.Clamp ? TextureWrapMode.Clamp : TextureWrapMode.Repeat;
                            tex.filterMode = FilterMode.Bilinear;
                            // The texture is cached under the path for both types; a Sprite entry
                            // also gets a sprite over the full texture with the entry's pivot and
                            // mesh type at 100 pixels per unit.
                            loadedTexture2D[asset.path] = tex;
                            if (asset.type == BasePageManager.AssetType.Sprite)
                            {
                                Sprite s = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), asset.pivot, 100, 0, asset.meshType);//创建此精灵图的精灵Sprite
                                loadedSprite[asset.path] = s;
                            }
                            break;
                    }
                }
                else
                    print(www.error);
                // Disposed whether the request succeeded or not.
                www.Dispose();
            }
            m_loadIndex++;
        }

        // Only the coroutine that brings the count to the total goes on: it waits 0.1 s and then
        // starts the entrance.
        if (m_loadIndex == m_loadTotal)
        {
            yield return new WaitForSeconds(0.1f);
            StartCoroutine(PreLoadComplete());
        }
        else
        {
            yield return new WaitForEndOfFrame();
        }
    }

    /// <summary>
    /// Fires OnStart while the container is still hidden, so subclasses can apply cached assets
    /// before they are seen, then plays the open sound and the entrance, restores raycasts on
    /// animDisables and calls OnShow last.
    /// </summary>
    IEnumerator PreLoadComplete()
    {
        OnStart();
        yield return new WaitForSeconds(0.05f);
        AudioManager.Instance.PlaySoundEffect("UI/pop_up_open", 1f, 0f);
        if (animType == AnimType.TopToCenter)
            yield return container.DOAnchorPosY(0, 0.6f).SetEase(Ease.OutBack).WaitForCompletion();//动画coroutine
        else
        {
            // With a scaleCenter the container jumps there and travels back over the same 0.8 s as
            // the scale, so it seems to grow out of that point.
            if (scaleCenter)
            {
                container.position = scaleCenter.position;
                container.DOMove(m_ContainerPos, 0.8f).SetEase(Ease.OutQuart);
            }
            yield return container.DOScale(1, 0.8f).SetEase(Ease.OutQuart).WaitForCompletion();
        }
        foreach (var graphic in animDisables)//确保恢复与外界交互
        {
            if (graphic != null)
                graphic.raycastTarget = true;
        }
        OnShow();//显示ui
    }

    /// <summary>
    /// Downloads an image from the streaming assets folder and shows it on the renderer. An old
    /// sprite that is not packed and has a texture is destroyed with its texture; otherwise the
    /// sprite is only detached. This happens before the error check, so after a failed request the
    /// old image is gone. The callback gets the new clamp-wrapped texture, named after url, or null
    /// on error.
    /// </summary>
    protected IEnumerator LoadSpriteAndReplace(string url, SpriteRenderer sr, System.Action<Texture2D> callBack = null)
    {
        WWW www = new WWW(ResManager.streamingAssetPath + url);
        yield return www;
        if (www.isDone)
        {
            if (sr)
            {
                if (sr.sprite && !sr.sprite.packed && sr.sprite.texture)
                {
                    DestroyImmediate(sr.sprite.texture, false);
                    DestroyImmediate(sr.sprite, false);
                }
                else
                    sr.sprite = null;
            }
            if (www.error == null || www.error.Length == 0)
            {
                Texture2D t = www.textureNonReadable;
                t.wrapMode = TextureWrapMode.Clamp;
                if (sr)
                    sr.sprite = Sprite.Create(t, new Rect(0, 0, t.width, t.height), Vector2.one * 0.5f, 100, 0, SpriteMeshType.FullRect);
                t.name = url;
                if (callBack != null)
                    callBack(t);
            }
            else
            {
                if (callBack != null)
                    callBack(null);
            }
        }
        www.Dispose();
    }

    /// <summary>
    /// Same steps as the SpriteRenderer version, plus SetNativeSize so the Image takes the pixel
    /// size of the new texture.
    /// </summary>
    protected IEnumerator LoadSpriteAndReplace(string url, Image sr, System.Action<Texture2D> callBack = null)
    {
        WWW www = new WWW(ResManager.streamingAssetPath + url);
        yield return www;
        if (www.isDone)
        {
            if (sr)
            {
                if (sr.sprite && !sr.sprite.packed && sr.sprite.texture)
                {
                    DestroyImmediate(sr.sprite.texture, false);
                    DestroyImmediate(sr.sprite, false);
                }
                else
                    sr.sprite = null;
            }
            if (www.error == null || www.error.Length == 0)
            {
                Texture2D t = www.textureNonReadable;
                t.wrapMode = TextureWrapMode.Clamp;
                if (sr)
                {
                    sr.sprite = Sprite.Create(t, new Rect(0, 0, t.width, t.height), Vector2.one * 0.5f, 100, 0, SpriteMeshType.FullRect);
                    sr.SetNativeSize();
                }
                t.name = url;
                if (callBack != null)
                    callBack(t);
            }
            else
            {
                if (callBack != null)
                    callBack(null);
            }
        }
        www.Dispose();
    }

    /// <summary>
    /// For a RawImage the old texture is destroyed with no packed check, and the new texture is
    /// assigned directly with no sprite made.
    /// </summary>
    protected IEnumerator LoadSpriteAndReplace(string url, RawImage sr, System.Action<Texture2D> callBack = null)
    {
        WWW www = new WWW(ResManager.streamingAssetPath + url);
        yield return www;
        if (www.isDone)
        {
            if (sr && sr.texture)
            {
                DestroyImmediate(sr.texture, false);
            }
            if (www.error == null || www.error.Length == 0)
            {
                Texture2D t = www.textureNonReadable;
                t.wrapMode = TextureWrapMode.Clamp;
                if (sr)
                    sr.texture = t;
                t.name = url;
                if (callBack != null)
                    callBack(t);
            }
            else
            {
                if (callBack != null)
                    callBack(null);
            }
        }
        www.Dispose();
    }

    /// <summary>
    /// Downloads a clamp-wrapped texture named after url and hands it to the callback, or null on
    /// error; nothing here keeps or frees it.
    /// </summary>
    protected IEnumerator LoadTexture(string url, System.Action<Texture2D> callBack = null)
    {
        WWW www = new WWW(ResManager.streamingAssetPath + url);
        yield return www;
        if (www.isDone)
        {
            if (www.error == null || www.error.Length == 0)
            {
                Texture2D t = www.textureNonReadable;
                t.wrapMode = TextureWrapMode.Clamp;
                t.name = url;
                if (callBack != null)
                    callBack(t);
            }
            else
            {
                if (callBack != null)
                    callBack(null);
            }
        }
        www.Dispose();
    }

    protected virtual void OnStart()
    {
        onStartEvent.Invoke();
    }

    protected virtual void OnShow()
    {
        onShowEvent.Invoke();
    }

    public virtual void Close()
    {
        // A second tap while closing starts no second close.
        if (m_closing)
            return;
        m_closing = true;
        StartCoroutine(_Close());
    }

    /// <summary>
    /// Waits 0.5 s, then reverses the entrance: TopToCenter slides back up to y 1200, while Scale
    /// shrinks to zero and moves toward scaleCenter. The mask fades out even when DoFadeMask was
    /// off, and OnClose runs before Destroy.
    /// </summary>
    private IEnumerator _Close()
    {
        yield return new WaitForSeconds(0.5f);
        AudioManager.Instance.PlaySoundEffect("UI/pop_up_close", 1f, 0f);
        if (animType == AnimType.TopToCenter)
            yield return container.DOAnchorPosY(1200, 0.6f).SetEase(Ease.InBack).WaitForCompletion();
        else
        {
            if (scaleCenter)
            {

                container.DOMove(scaleCenter.position, 0.6f).SetEase(Ease.OutQuart);
            }

            yield return container.DOScale(0f, 0.6f).SetEase(Ease.OutQuart).WaitForCompletion();
        }
        if (mask != null)
            yield return mask.DOFade(0, 0.35f).WaitForCompletion();
        OnClose();
        Destroy(gameObject);
    }

    /// <summary>
    /// Sends the resume that pairs with the pause sent in Start, so an override that skips base
    /// leaves the game paused.
    /// </summary>
    protected virtual void OnClose()
    {
        onCloseEvent.Invoke();
        Messenger.DispatchEvent(Director.EVENT_RESUME);//弹出上层恢复播放
    }

    /// <summary>
    /// Only sprites that cover their whole texture are freed here. Sliced sheet sprites are
    /// released through their shared texture in the next loop.
    /// </summary>
    protected virtual void OnDestroy()
    {
        foreach (Sprite sprite in loadedSprite.Values)
        {
            if (sprite != null)
            {
                // A sprite counts as whole only when its rect matches its texture in both sides,
                // for example a 256x256 sprite on a 256x256 texture.
                if (sprite.textureRect.width == sprite.texture.width)
                {
                    if (sprite.textureRect.height == sprite.texture.height)
                    {
                        BasePageManager.FreeAsset(sprite);
                    }
                }
            }
        }
        // Textures loaded through Resources are unloaded, not destroyed.
        foreach (Texture2D texture in loadedTexture2D.Values)
        {
            if (texture != null)
                BasePageManager.FreeAsset(texture);
        }
        loadedSprite.Clear();
        loadedTexture2D.Clear();

        // Matches the two AddListener calls at the end of Start.
        Messenger.RemoveListener("event_unlock_content", OnUnlockContents);
        Messenger.RemoveListener("event_unlock_level", OnUnlockLevels);
    }

    /// <summary>
    /// Instantiates the Resources prefab of that name under the object tagged Canvas and resets its
    /// local scale and position. It hands scaleCenter over before Unity calls Start, so the Scale
    /// entrance can use it, and returns the T component found on the new instance.
    /// </summary>
    public static T Show<T>(string name, Transform scaleCenter = null)
    {
        Transform instance = Instantiate(Resources.Load<Transform>(name));
        GameObject go = GameObject.FindGameObjectWithTag("Canvas");
        instance.SetParent(go.transform);
        instance.transform.localScale = Vector3.one;
        instance.transform.localPosition = Vector3.zero;
        BasePopUp ctrl = instance.GetComponent<BasePopUp>();
        if (ctrl)
            ctrl.scaleCenter = scaleCenter;
        return instance.GetComponent<T>();
    }

    /// <summary>
    /// Calls callBack once after delay seconds; WaitForSeconds uses scaled time.
    /// </summary>
    protected IEnumerator DelayCallFunc(float delay, System.Action callBack)
    {
        yield return new WaitForSeconds(delay);
        callBack();
    }
}
