/*
 * Runs the story page. Once the loading overlay is removed, it starts the UI controller's delayed
 * coroutine and shows the summary display. When that display finishes or is skipped, Skip stops
 * this page's coroutines, destroys the AudioHelper object and creates a Loading for MapPage. The
 * skip button can also trigger Skip after a short delay. LoadSpriteAndReplace loads
 * streaming-asset images into a RawImage.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System;
public class StoryPageManager : GamePageManager {

    [Space]
    public Transform gameView;
    public Image btnSkip;
    public StoryUIController uiController;
    public static StoryPageManager Instance;
    public SummaryDisplayUI prevSmDisplay;

    protected override void Awake(){
        Instance = this;

    }
    protected override void Init()
    {
        btnSkip.transform.localScale = Vector3.zero;

    }
    protected override void PreLoadComplete(){
       
        base.PreLoadComplete();
    }
    protected override void OnLoadingRemoved(){
        StartCoroutine (uiController.ShowUI (3));
        StartPrevSmDisplay ();
    }

    private void StartPrevSmDisplay(){

        // Both end events lead to the same transition; the display clears its events after raising
        // OnSkiped, so a skip calls Skip once.
        prevSmDisplay.OnFinished += OnStoryEnd;
        prevSmDisplay.OnSkiped += OnStoryEnd;
        prevSmDisplay.gameObject.SetActive (true);
        prevSmDisplay.Show ();

    }
    private void OnStoryEnd(){
        Skip ();
    }
    /// <summary>
    /// 展示skip按钮
    /// </summary>
    private void ShowSkip (){
        btnSkip.gameObject.SetActive (true);

        btnSkip.DOKill ();
        // Clicks stay blocked until the pop-in tween completes, and DOKill stops any earlier tween
        // so two scale animations never overlap.
        btnSkip.raycastTarget = false;
        btnSkip.transform.localScale = Vector3.zero;
        btnSkip.transform.DOScale (1f, 0.5f).SetEase (Ease.OutBack).OnComplete (()=>{
            btnSkip.raycastTarget = true;

        });
    }

    /// <summary>
    /// 隐藏skip按钮
    /// </summary>
    private void HideSkipAndText(){
        btnSkip.DOKill ();
        btnSkip.transform.localScale = Vector3.zero;
        btnSkip.gameObject.SetActive (false);
    }
    public void OnClickSkip(){
      
        // Disabling raycasts stops further clicks from queuing extra Skip calls during the 0.6 s
        // delay.
        btnSkip.raycastTarget = false;
        Invoke ("Skip", 0.6f);

    }

    private void Skip(){
        StopAllCoroutines ();
        Destroy (AudioHelper.Instance.gameObject);

        Loading.Create ("MapPage");

    }
    protected override void OnDestroy (){
        base.OnDestroy ();
    }

    private void OnDisable(){
      
    }
    /// <summary>
    /// 加载图片并替换RawImage的贴图
    /// </summary>
    protected IEnumerator LoadSpriteAndReplace(string url,RawImage sr , Action<Texture2D> callBack = null){
        WWW  www  = new WWW (ResManager.streamingAssetPath + url);
        yield return www;
        if (www.isDone) {
            // The old texture is destroyed before the result is checked, so on failure the
            // RawImage no longer has its previous texture.
            if (sr && sr.texture) {
                DestroyImmediate( sr.texture , false);
            }
            // A null or empty error means success: the texture is named after its url, set to
            // Repeat wrap and passed to the callback. On failure the callback receives null.
            if (www.error == null || www.error.Length == 0) {
                Texture2D texture = www.textureNonReadable;
                texture.wrapMode = TextureWrapMode.Repeat;
                sr.texture = texture;
                texture.name = url;

                if(callBack != null){
                    callBack (texture);
                }
            }else{
                if(callBack != null){
                    callBack (null);
                }
            }
        }
        www.Dispose ();

    }

}
