/*
 * Runs a herb-sorting popup in two stages. Three herb tools are dropped, one at a time, into the
 * basket. Each drop copies the tool's sprite onto its target and onto the next UsedMadicine child.
 * After the third drop the pestle is enabled and hinted. Every pestle hover raises the target
 * image's alpha while fading the three herb images, until full alpha completes the task. Close is
 * guarded to run once, and OnClose reports the finished flag to the view controller.
 */
using UnityEngine;
using System;
using System.Collections;
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine.Events;

/// <summary>
///     草药整理
/// </summary>
public class MadicineController2 : BasePopUp
{
    public Transform ToolContainer;
    public GameObject Mask;
    public UIToolCompleteCheck PestleTool;
    public Transform Basket;

    [Space]
    public RectTransform handClickTip;
    public RectTransform handUITip;

    public ParticleSystem doneParticle;


    /// <summary>
    /// All three herb images always share one alpha, taken from the first element in
    /// HandleDisplayImage.
    /// </summary>
    public UnityEngine.UI.Image[] madicines = new UnityEngine.UI.Image[3];
    public Transform UsedMadicine;

    public ParticleSystem madicineParticle;
    private Sprite madicineSprite;

    /// <summary>
    /// Counts herbs dropped; it also picks the UsedMadicine child to fill, so that container needs
    /// at least three children.
    /// </summary>
    private int finishNum = 0;
    private bool _isFinished = false;

    /// <summary>
    /// Lets Close run only once.
    /// </summary>
    private bool couldClose = true;

    private void Awake()
    {
        // Clears stored progress for the "PestleToolPestleTarget" indicator key before any pestle
        // progress is sent.
        Messenger.DispatchEvent("event_clear_progress_indicator_progress", "PestleToolPestleTarget");
    }

    /// <summary>
    ///     OnMadicineHover
    /// </summary>
    /// <param name="tool"></param>
    public void OnMadicineHover(CollisionTriggerTool tool)
    {
        // The mask stays up while the herb animates and comes down after the drop.
        Mask.SetActive(true);
        Transform currentTarget = tool.currentCollider.transform;
        handUITip.gameObject.SetActive(false);
        madicineSprite = tool.GetComponent<Image>().sprite;
        CommonToolLogicManager.Instance.HandleMoveToTarget(tool, () =>
        {
            // Spins the herb two full turns over 0.8s before it lands.
            tool.transform.DORotate(new Vector3(0f,0f,720f),0.8f).SetRelative().OnComplete(()=> {
                AudioManager.Instance.PlaySoundEffect("drop");
                Destroy(tool.gameObject);
                Image targetImage = currentTarget.parent.GetComponent<Image>();
                targetImage.sprite = madicineSprite;
                targetImage.SetNativeSize();
                targetImage.DOFade(1, 0.3f);
                Level3.LevelPageManager.Instance.PlayQuanpingsmallParticleAt(Basket.position, true);
                Image madicineImage = UsedMadicine.GetChild(finishNum).GetComponent<Image>();
                madicineImage.sprite = madicineSprite;
                madicineImage.SetNativeSize();
                madicineImage.DOFade(1, 0.3f);
                Mask.SetActive(false);
                // Still reachable this frame because Unity's Destroy takes effect at end of frame.
                tool.RemoveCurrentCollider(() =>
                {

                },true);
                finishNum++;
                // After the third herb, the mask goes back up and the pestle becomes usable.
                if (finishNum >= 3)
                {
                    Mask.SetActive(true);
                    PestleTool.SetTouchEnable(true);
                    ShowHandTip(PestleTool.transform.position, Basket.position,0.7f);
                }
            });
        }, 0.2f);
    }

    /// <summary>
    ///     OnPestleHover
    /// </summary>
    /// <param name="tool"></param>
    public void OnPestleHover(CollisionTriggerTool tool)
    {
        Transform currentTarget = tool.currentCollider.transform;
        handUITip.gameObject.SetActive(false);
        HandleDisplayImage(tool, () => {
            tool.SetDragEnable(false);
            OnComplete();
            madicineParticle.Stop();
            Destroy(madicineParticle.gameObject);
        }, 0.005f);
    }

    /// <summary>
    /// Each call raises the display image's alpha by `delta` and lowers the herbs' alpha by the
    /// same amount; the display alpha itself is the progress. From alpha 0 with delta 0.005, 200
    /// calls reach 1.
    /// </summary>
    public void HandleDisplayImage(CollisionTriggerTool tool, Action doneCallback, float delta = 0.005f, bool destoryCollider = true)
    {
        Transform currentTarget = tool.currentCollider.transform;
        Image displayImage = tool.currentCollider.transform.parent.GetComponent<Image>();
        var displayImgColor = displayImage.color;
        displayImgColor.a += delta;
        var toolImgColor = madicines[0].color;
        toolImgColor.a -= delta;
        Vector3 position = currentTarget.position;

        float progress = displayImgColor.a;

        Messenger.DispatchEvent("event_show_progress_indicator", tool.name + currentTarget.name);
        Messenger.DispatchEvent("event_set_progress_indicator_progress", tool.name + currentTarget.name, progress);
        // At full alpha the collider is removed, the tool drags back, and `doneCallback` runs only
        // when that return tween ends.
        if (displayImgColor.a >= 1f)
        {
            displayImgColor.a = 1f;
            tool.RemoveCurrentCollider(() => {
                tool.drager.BackPosition();
                tool.drager.OnTweenOverAction += (obj) =>
                {
					tool.StopSounds();
					doneCallback.Invoke();
				};
            }, destoryCollider);
            GamePageManager.gamePageInstance.quanpingsmallParticle.transform.position = position;
            GamePageManager.gamePageInstance.quanpingsmallParticle.Play();
            AudioManager.Instance.PlaySoundEffect("UI/shiny");
        }

        // Written after the check so the clamped value of 1 is what gets stored.
        displayImage.color = displayImgColor;
        for (int i = 0; i < madicines.Length; i++)
        {
            madicines[i].color = toolImgColor;
        }
    }

    private void ShowHandTip(Vector3 startPos, Vector3 endPos,float during = 0.7f)
    {
        handUITip.DOKill();
        handUITip.transform.position = startPos;
        handUITip.gameObject.SetActive(true);
        // Loops six times for `during` seconds each, then hides and kills the tween.
        handUITip.DOMove(endPos, during).SetLoops(6).OnComplete(() =>
        {
            handUITip.gameObject.SetActive(false);
            handUITip.DOKill();
        });
    }

    private void HideHandTip()
    {
        handUITip.gameObject.SetActive(false);
    }

    private void OnComplete()
    {
        _isFinished = true;
        StartCoroutine(OnFinished());
    }

    private IEnumerator OnFinished()
    {
        yield return new WaitForSeconds(1f);
        Close();
    }

    protected override void OnUnlockContents()
    {
    }

    protected override IEnumerator Start()
    {
        return base.Start();
    }

    protected override void OnStart()
    {
        base.OnStart();
    }
    protected override void OnShow()
    {
        base.OnShow();
        // The first hint starts from the hint's own current position and moves to the basket.
        ShowHandTip(handUITip.position, Basket.position, 0.7f);
    }

    public override void Close()
    {
        // Later calls return early, so base.Close and OnClose's report happen once.
        if(!couldClose)
        {
            return;
        }
        couldClose = false;
        base.Close();
    }

    protected override void OnClose()
    {
        base.OnClose();
        Level3.LevelPageManager.Instance.gameViewController.OnMadicineFinish(_isFinished);
    }
}
