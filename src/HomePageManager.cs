/*
 * Runs the home screen. Init freezes the intro skeleton and hides the play button. When loading is
 * removed, ShowAnim plays a timed intro: it drops the logo, reveals the side buttons and then
 * enables a pulsing play button. The button handlers start loading the map page, ask before
 * resetting progress, show the rate popup or open a privacy link. Update turns the Escape key into
 * a quit confirmation.
 */
using UnityEngine;
using System.Collections;
using System;
using Spine.Unity;
using DG.Tweening;
using UnityEngine.UI;

public class HomePageManager : GamePageManager
{

    [Space]
    public RawImage btnPrivacy;
    [Space]
    public RawImage btnRateUs;
    [Space]
    public RawImage btnPlay;
    [Space]
    public RawImage btnStore;
    [Space]
    public RawImage btnReset;
    [Space]
    public RawImage btnMore;
    public SpriteRenderer bg;

    public string iosPrivacyUrl;
    public string androidPrivacyUrl;
    public GameObject logo;

    private Texture m_logoTex;
    private Texture m_cacheStartpageTex;

    public SkeletonAnimation skAnimation;
    public SkeletonAnimation LogoSkAnimation;

    public ParticleSystem logoParticle;
    public ParticleSystem logoParticle2;
    /// <summary>
    /// Sets the frozen start state that ShowAnim later releases, so the play button can't be
    /// pressed during the intro.
    /// </summary>
    protected override void Init()
    {

        btnPlay.transform.localScale = Vector3.zero;
        btnPlay.GetComponent<Button>().enabled = false;

        
        skAnimation.state.SetAnimation(0, "starpage", false);
        // A time scale of 0 holds the "starpage" animation on its first frame until ShowAnim sets
        // it back to 1.
        skAnimation.timeScale = 0;
    }
    /// <summary>
    /// Waits delay seconds and then runs callback once; used to switch the logo to its standby loop
    /// after the star animation.
    /// </summary>
    IEnumerator DelayCallBack(float delay, Action callback)
    {
        yield return new WaitForSeconds(delay);
        callback();
    }

    /// <summary>
    /// Shifts rt by offset in anchored space; for example, offset (10, 0) moves it 10 units right
    /// of its current anchored position.
    /// </summary>
    public void SetAnchorPosOffset(RectTransform rt, Vector2 offset)
    {
        Vector2 pos = rt.anchoredPosition;
        pos += offset;
        rt.anchoredPosition = pos;
    }
    public void displayTextures()
    {
    }
    protected override void PreLoadComplete()
    {
        base.PreLoadComplete();
    }

    

    protected override void OnLoadingRemoved()
    {
        StartCoroutine(ShowAnim());
    }

    IEnumerator ShowAnim()
    {
        skAnimation.timeScale = 1;      
        AudioManager.Instance.PlaySoundEffect("Vo/42", 1f, 0);
        AudioManager.Instance.PlaySoundEffect("walk", 1f, 0);
        // Waits for the walk-in part of the intro to play out before the standby loop and the logo
        // drop start.
        yield return new WaitForSeconds(6.167f);
        skAnimation.state.SetAnimation(1, "starpagestandby", true);
        logo.gameObject.SetActive(true);
        AudioManager.Instance.PlaySoundEffect("drop", 1f, 0.7f);
        // Not awaited, so the coroutine goes on at once and the button timing below counts from
        // the start of the drop, not its end.
        logo.GetComponent<RectTransform>().DOAnchorPosY(-420, 1).SetEase(Ease.OutBack).OnComplete(() => {
            logoParticle.Stop();
            logoParticle2.Play();
            AudioManager.Instance.PlaySoundEffect("Sounds/Home/logo", 1f, 1);
            LogoSkAnimation.state.SetAnimation(1, "star", false);
            AudioManager.Instance.PlaySoundEffect("logoEffect3001", 1f, 0.5f);
            StartCoroutine(DelayCallBack(5.667f, delegate {
                LogoSkAnimation.state.SetAnimation(1, "standby", true);
            }));
        });
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        // After the 6.167 s intro this gives about 9.7 s from the call until the side buttons
        // appear.
        yield return new WaitForSeconds(3.5f);

        btnPrivacy.GetComponent<UIEffect>().show();   
        btnReset.GetComponent<UIEffect>().show();
        btnRateUs.GetComponent<UIEffect>().show();
        btnStore.GetComponent<UIEffect>().show();
        btnMore.GetComponent<UIEffect>().show();

        yield return new WaitForSeconds(1.5f);
        // The play button grows from the zero scale set in Init, reaching full size about 11.7 s
        // after the call, and only then is its Button enabled.
        yield return btnPlay.transform.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutBack).WaitForCompletion();
        btnPlay.GetComponent<Button>().enabled = true;
        // Loops forever between 1 and 1.1 scale as an idle pulse.
        btnPlay.transform.DOScale(Vector3.one * 1.1f, 0.8f).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.InOutSine);
       
    }
    #region 按钮事件
    public void OnClickPlay()
    {
        AudioManager.Instance.PlaySoundEffect("Sounds/Home/play", 1f, 0f);
        btnPlay.GetComponentInChildren<ParticleSystem>().Play();
        Loading.Create("MapPage", 1.2f);
        // The interstitial is shown only when ad removal has not been bought.
        if (!PluginManager.Instance.IsAdRemovedByIAP)
            AdsManager.Instance.ShowAds(AdType.Interstitial);

    }

    public void OnClickReset()
    {
        ConfirmPopUpController confirm = ConfirmPopUpController.CreateAlert();
        confirm.txtInfo.fontSize += 5;
        // Progress is reset only when the player confirms; cancelling leaves saved data as is.
        confirm.Show("Reset all progress?", (bool obj) =>
        {
            if (obj)
            {
                UnlockManager.instance.ResetMapLevel();
            }
        });
    }

    public void OnClickRateus()
    {
        BasePopUp.Show<RateUsPopUp>("RateUsPopUp");
    }

    public void OnClickPrivacy()
    {   
        Application.OpenURL(androidPrivacyUrl);
    }
    
    #endregion

    void OnDisable()
    {
        
    }


    void Update()
    {
        // Only reacts when no loading is in progress and no confirm popup is open, so repeated
        // presses don't stack dialogs.
        if (Loading.current == null && Input.GetKeyDown(KeyCode.Escape) && ConfirmPopUpController.instance == null)
        {
            ConfirmPopUpController confirm = ConfirmPopUpController.CreateAlert2();
            confirm.Show("Are you sure you want to quit this game?",
                (bool result) =>
                {
                    if (result)
                    {
                        PluginManager.Instance.QuitGame();
                    }
                });
        }
    }
}
