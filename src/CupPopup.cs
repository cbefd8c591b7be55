/*
 * Runs a popup in which the player drags a tool onto a target, watches it bob and pour, then taps
 * the cup to finish. OnShow starts a looping drag hint. OnScikleHover plays the pour sequence, and
 * when it ends it fades the cup in and turns on cup touch. OnCupTouch slides the cup up and then
 * calls OnComplete, which sets _isFinished and closes the popup one second later. OnClose stops
 * the pour music and reports _isFinished to the game view controller's OnWaterFinish, so a popup
 * closed before the tap reports false.
 */
using System.Collections;
using DG.Tweening;
using Level3;
using UnityEngine;
using UnityEngine.UI;

public class CupPopup : BasePopUp
{
    public Transform ToolContainer;
    public CollisionTriggerTool ScikleTool;
    public Image Cup;
    public SpriteTouch CupTouch;

    [Space] public RectTransform handClickTip;
    public RectTransform handUITip;
    public ParticleSystem doneParticle;
    public ParticleSystem pop;
    /// <summary>
    /// Set only in OnComplete; OnClose reads it as the result it passes to OnWaterFinish.
    /// </summary>
    bool _isFinished;

    void Awake()
    {
    }

    protected override void OnStart()
    {
        base.OnStart();
        CupTouch.onDown.AddListener(OnCupTouch);
    }

    void Update()
    {
    }

    void OnCupTouch()
    {
        AudioManager.Instance.PlaySoundEffect("drop");
        // Touch goes off before the slide starts; it was only switched on at the end of the pour
        // sequence.
        CupTouch.touchEnable = false;
        handClickTip.gameObject.SetActive(false);
        Cup.GetComponent<RectTransform>().DOAnchorPosY(70.0f, 1.0f).OnComplete(() => { OnComplete(); });
    }

    public void OnScikleHover(CollisionTriggerTool tool)
    {
        // Captured now because the nested callbacks run seconds later and fade this target's
        // parent image.
        var currentTarget = tool.currentCollider.transform;
        handUITip.gameObject.SetActive(false);
        CommonToolLogicManager.Instance.HandleMoveToTarget(tool, () =>
        {
            pop.Play();
            AudioManager.Instance.PlayMusic("LV3/water_in");
            tool.transform.DOLocalRotate(new Vector3(0, 0, -30), 0.5f).SetRelative().OnComplete(() =>
            {
                // Timing: a 0.5 s tilt to -30 degrees, then six 0.5 s yoyo loops of +30. The even
                // loop count ends back at the tilted angle, about 3.5 s in all, and the vertical
                // bob below runs in parallel with the same timing.
                tool.transform.DOLocalRotate(new Vector3(0, 0, 30), 0.5f).SetRelative().SetLoops(6, LoopType.Yoyo)
                    .OnComplete(() =>
                    {
                        pop.Stop();
                    });
            });
            tool.transform.DOLocalMoveY(-20, 0.5f).SetRelative().OnComplete(() =>
            {
                tool.transform.DOLocalMoveY(20, 0.5f).SetRelative().SetLoops(6, LoopType.Yoyo)
                    .OnComplete(() =>
                    {
                        AudioManager.Instance.StopMusicByPath("LV3/water_in");

                        // The tool's "Tool" child image fades out and stops taking raycasts, while
                        // the cup and the target's parent image fade in over the same second.
                        var img = tool.transform.Find("Tool").GetComponent<Image>();
                        img.raycastTarget = false;
                        img.DOFade(0, 1.0f);
                        Cup.DOFade(1, 1.0f);
                        currentTarget.parent.GetComponent<Image>().DOFade(1f, 1f).OnComplete(delegate
                        {
                            CupTouch.touchEnable = true;
                            ShowHandClickTip(CupTouch.transform.position);
                        });
                    });
            });
        }, duration: 0.2f);
    }

    void ShowHandClickTip(Vector3 pos)
    {
        handClickTip.transform.position = pos;
        handClickTip.gameObject.SetActive(true);
    }

    void ShowHandTip(Vector3 startPos, Vector3 endPos)
    {
        handUITip.DOKill();
        handUITip.transform.position = startPos;
        handUITip.gameObject.SetActive(true);
        // SetRelative makes endPos an offset added to the current position. Six default loops
        // repeat the move, and then the hint hides.
        handUITip.transform.DOMove(endPos, 1f).SetRelative().SetLoops(6).OnComplete(() =>
        {
            handUITip.gameObject.SetActive(false);
        });
    }

    void OnComplete()
    {
        _isFinished = true;
        doneParticle.Play();
        AudioManager.Instance.PlaySoundEffect("UI/shiny");
        StartCoroutine(OnFinished());
    }

    IEnumerator OnFinished()
    {
        yield return new WaitForSeconds(1.0f);
        Close();
    }

    /// <summary>
    /// The base implementation is not run, so this popup unlocks nothing.
    /// </summary>
    protected override void OnUnlockContents()
    {
    }

    protected override IEnumerator Start()
    {
        return base.Start();
    }

    protected override void OnShow()
    {
        base.OnShow();

        handUITip.gameObject.SetActive(true);

        // Moves to the fixed anchored position (11, -39) over one second, eight times, so the hint
        // shows for about 8 s unless the pour hides it first.
        handUITip.DOAnchorPos(new Vector2(11, -39), 1f).SetLoops(8, LoopType.Restart).OnComplete(() =>
        {
            handUITip.gameObject.SetActive(false);
        });
    }

    protected override void OnClose()
    {
        // Stops the pour music in case the popup closes while the sequence is still running.
        AudioManager.Instance.StopMusicByPath("LV3/water_in");

        base.OnClose();
        LevelPageManager.Instance.gameViewController.OnWaterFinish(_isFinished);
    }
}
