/*
 * Runs a popup mini-game in which the player drops tools onto volcano targets. Each drop goes
 * through CommonToolLogicManager, gets a spin animation and is counted, and the fifth drop
 * finishes the popup. Finishing sets _isFinished, plays effects and closes after one second.
 * OnClose reports _isFinished to the level's gameViewController, so a popup closed before five
 * drops reports false.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Level1;

public class ContainerController : BasePopUp
{
    public Transform ToolContainer;

    [Space]
    public RectTransform handClickTip;
    public RectTransform handUITip;

    public ParticleSystem doneParticle;

    /// <summary>
    /// Count of tools dropped so far; reaching 5 triggers OnComplete.
    /// </summary>
    private int finishNum;

    private bool _isFinished;

    /// <summary>
    /// Starts true and is cleared by the first Close call, so later calls (for example, the timed
    /// close after completion) do nothing.
    /// </summary>
    private bool couldClose = true;

    private void Awake()
    {

    }



    /// <summary>
    /// Hover到火山
    /// </summary>
    /// <param name="tool"></param>
    public void OnVolcanoHover(CollisionTriggerTool tool)
    {
        // Captured at hover time so that the callback uses the collider the tool was over when the
        // call began, even after the tool moves.
        var target = tool.currentCollider.transform;
        handUITip.gameObject.SetActive(false);
        CommonToolLogicManager.Instance.HandleMoveToTarget(tool, () =>
        {
            // Spins the tool two full turns relative to its current angle over 0.8 s before the
            // drop effects run.
            tool.transform.DORotate(new Vector3(0, 0, 720f), 0.8f).SetRelative().OnComplete(() =>
           {
               AudioManager.Instance.PlaySoundEffect("drop");
               tool.GetComponent<Image>().enabled = false;
               // Turning the target's parent image white marks that target as filled.
               target.parent.GetComponent<Image>().color = Color.white;
               LevelPageManager.Instance.PlayQuanpingsmallParticleAt(target.position, true);
               Destroy(tool.gameObject);
               //判断是否结束
               finishNum++;
               // On the fifth completed drop this is 5 >= 5 and the popup finishes.
               if (finishNum >= 5)
               {
                   OnComplete();
               }
           });
        }, 0.2f);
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
        yield return new WaitForSeconds(1f);
        Close();
    }

    protected override void OnUnlockContents()
    {
    }

    protected override IEnumerator Start()
    {
        // Assigned before base.Start runs so the base coroutine has the view reference.
        checkViewLoaded = LevelPageManager.Instance.gameViewController;
        return base.Start();
    }

    protected override void OnStart()
    {
        base.OnStart();
    }

    protected override void OnShow()
    {
        base.OnShow();

        //开启时引导
        handUITip.gameObject.SetActive(true);
        // Moves the hint by (-70, -150) per loop for 8 one-second loops, then hides it;
        // OnVolcanoHover may hide it earlier.
        handUITip.DOLocalMove(new Vector3(-70, -150, 0), 1).SetRelative().SetLoops(8).OnComplete(() =>
        {
            handUITip.gameObject.SetActive(false);
        });
    }

    public override void Close()
    {
        if (!couldClose)
            return;

        couldClose = false;
        base.Close();
    }

    protected override void OnClose()
    {
        base.OnClose();

        // Always reports, so the caller learns whether the game was completed or abandoned.
        LevelPageManager.Instance.gameViewController.ContainerFinish(_isFinished);
    }
}
