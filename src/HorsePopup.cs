/*
 * Runs a three-step furniture popup in which the player drags three tools onto targets in order.
 * tool1 plays the armature's "puton" animation and unlocks tool2. tool2 resets a slot's image and
 * unlocks tool3. tool3 hammers three times, stepping the slot's display index, then calls
 * OnComplete. Each step hides the hand hint and points a looping hint from the next tool to `pos`.
 * OnComplete sets `_isFinished`, and Close follows one second later. OnClose then passes that flag
 * to the level's view controller, so a popup closed early reports false.
 */
using UnityEngine;
using System;
using System.Collections;
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine.Events;
using Bone2D;

/// <summary>
///     领取家具界面
/// </summary>
public class HorsePopup : BasePopUp
{
    /// <summary>
    /// Armature that plays "puton" once the first tool lands.
    /// </summary>
    public Armature mainArm;
    public CollisionTriggerTool tool1;
    public CollisionTriggerTool tool2;
    public CollisionTriggerTool tool3;
    /// <summary>
    /// Started after the first step so the second stage keeps drawing attention with periodic
    /// shakes.
    /// </summary>
    public ShakeEvent shakeTool;
    [Space]
    public Transform pos;
    public RectTransform handClickTip;
    public RectTransform handUITip;

    public ParticleSystem smallParticle;
    public ParticleSystem doneParticle;

    /// <summary>
    /// Set only by OnComplete; read in OnClose to tell the view controller whether the task was
    /// actually done.
    /// </summary>
    private bool _isFinished = false;

    private void Awake()
    {
    }

    protected override void OnStart()
    {
        base.OnStart();
    }
    // Update is called once per frame

    private void Update()
    {
    }

    /// <summary>
    ///  OnTool1Hover
    /// </summary>
    /// <param name="tool"></param>
    public void OnTool1Hover(CollisionTriggerTool tool)
    {
        // The collider's transform is read now and captured, so the delayed callback still knows
        // where to place the particle.
        Transform currentTarget = tool.currentCollider.transform;
        handUITip.gameObject.SetActive(false);
        CommonToolLogicManager.Instance.HandleMoveToTarget(tool, ()=> {
            AudioManager.Instance.PlaySoundEffect("drop");
            Level3.LevelPageManager.Instance.PlayQuanpingsmallParticleAt(currentTarget.position, true);
            mainArm.PlayAnimation("puton");
            Destroy(tool.gameObject);
            // Hints and unlocks tool2 only after tool1 is gone, which enforces the tool order.
            ShowHandTip(tool2.transform.position, pos.transform.position);
            tool2.GetComponent<UIToolCompleteCheck>().SetTouchEnable(true);
            shakeTool.BeginShake();
        }, 0.2f);
    }

    /// <summary>
    ///    OnTool2Hover
    /// </summary>
    /// <param name="tool"></param>
    public void OnTool2Hover(CollisionTriggerTool tool)
    {
        Transform currentTarget = tool.currentCollider.transform;
        handUITip.gameObject.SetActive(false);
        // Re-enables dragging each time the drag-back tween finishes; a handler is added on every
        // hover, so repeated hovers stack handlers.
        tool.drager.OnTweenOverAction += (obj) =>
        {
            tool.SetDragEnable(true);
        };
        CommonToolLogicManager.Instance.HandleMoveToTarget(tool, () =>
        {
            AudioManager.Instance.PlaySoundEffect("drop");
            tool.drager.BackPosition();
            // Sets the Slot on the target's parent to its first frame.
            currentTarget.parent.GetComponent<Slot>().displayIndex = 0;
            Level3.LevelPageManager.Instance.PlayQuanpingsmallParticleAt(currentTarget.position, true);
            // The tool is destroyed and tool3 is unlocked only inside the collider-removal
            // callback.
            tool.RemoveCurrentCollider(() =>
            {
                Destroy(tool.gameObject);
                ShowHandTip(tool3.transform.position, pos.transform.position);
                tool3.GetComponent<UIToolCompleteCheck>().SetTouchEnable(true);
            },true);
        }, 0.2f);
    }

    /// <summary>
    ///    OnTool3Hover
    /// </summary>
    /// <param name="tool"></param>
    public void OnTool3Hover(CollisionTriggerTool tool)
    { 
        // Reads the particle and target before the move so the nested tween callbacks share them.
        Transform currentTarget = tool.currentCollider.transform;
        handUITip.gameObject.SetActive(false);
        tool.drager.OnTweenOverAction += (obj) => {
            tool.SetDragEnable(true);
        };
        ParticleSystem hit = tool.GetComponentInChildren<ParticleSystem>();
        CommonToolLogicManager.Instance.HandleMoveToTarget(tool, () =>
        {
            // Three hammer strikes, each 75 units up over 0.5s and back down over 0.2s. The Slot's
            // display index steps 1, 2, 3, one step per landing, and the particle and hammer sound
            // replay each time.
            tool.transform.DOLocalMoveY(75f, 0.5f).SetRelative().OnComplete(() =>
            {
                tool.transform.DOLocalMoveY(-75f, 0.2f).SetRelative().OnComplete(() =>
                {
                    currentTarget.GetComponentInParent<Slot>().displayIndex = 1;
                    hit.Stop();
                    hit.Play();
                    AudioManager.Instance.PlaySoundEffect("LV3/hammer");
                    
                    tool.transform.DOLocalMoveY(75f, 0.5f).SetRelative().OnComplete(() =>
                    {
                        tool.transform.DOLocalMoveY(-75f, 0.2f).SetRelative().OnComplete(() =>
                        {
                            currentTarget.GetComponentInParent<Slot>().displayIndex = 2;
                            hit.Stop();
                            hit.Play();
                            AudioManager.Instance.PlaySoundEffect("LV3/hammer");
                            
                            tool.transform.DOLocalMoveY(75f, 0.5f).SetRelative().OnComplete(() =>
                            {
                                tool.transform.DOLocalMoveY(-75f, 0.2f).SetRelative().OnComplete(() =>
                                {
                                    currentTarget.GetComponentInParent<Slot>().displayIndex = 3;
                                    hit.Stop();
                                    hit.Play();
                                    AudioManager.Instance.PlaySoundEffect("LV3/hammer");
                                    
                                    // After the third strike the tool returns and the final
                                    // collider-removal callback finishes the popup.
                                    tool.drager.BackPosition();
                                    ShowParticle(currentTarget.position);
                                    tool.RemoveCurrentCollider(() =>
                                    {
                                        Destroy(tool.gameObject);
                                        OnComplete();
                                    },true);
                                });
                            });
                        });
                    });
                });
            });


        }, 0.2f, new Vector3(0,0.4f,0));
    }

    /// <summary>
    ///     橡皮擦处理
    /// </summary>
    /// <param name="tool"></param>
    /// <param name="doneCallback"></param>
    /// <param name="delta"></param>
    public void HandleEraseImage(CollisionTriggerTool tool,Action doneCallback,float delta = 0.015f,bool destoryCollider = true,bool autoBackPos = true)
    {
        // Erases one step per call: the parent Image's alpha drops by `delta` and maps to a 0–1
        // progress where alpha 0.3 counts as done. Example: alpha 0.58 gives 1 - 0.28/0.7 = 0.6,
        // which is display index 2. From alpha 1 with the default 0.015, about 47 calls reach 0.3.
        Transform currentTarget = tool.currentCollider.transform;
        var arrow = currentTarget.Find("Arrow");
        if (arrow)
		{
            arrow.gameObject.SetActive(false);
        }
        var uiarrow = currentTarget.Find("UIArrow");
        if (uiarrow)
        {
            uiarrow.gameObject.SetActive(false);
        }
        Vector3 position = currentTarget.position;
        Image slot = tool.currentCollider.transform.parent.GetComponent<Image>();
        var slotColor = slot.color;
        slotColor.a -= delta;
        float progress = 1 - (slotColor.a - 0.3f) / 0.7f;
        if (progress >= 0.9f)
        {
            currentTarget.GetComponentInParent<Slot>().displayIndex = 3;
        }
        else if (progress >= 0.6f)
        {
            currentTarget.GetComponentInParent<Slot>().displayIndex = 2;
        }else if (progress >= 0.3f)
        {
            currentTarget.GetComponentInParent<Slot>().displayIndex = 1;
        }

        Messenger.DispatchEvent("event_show_progress_indicator", tool.name + currentTarget.name);
        Messenger.DispatchEvent("event_set_progress_indicator_progress", tool.name + currentTarget.name, progress);

        // The progress indicator key is tool name plus target name.
        var toolHandle = tool.GetComponent<HandleTarget>();

        if (!toolHandle)
        {
            toolHandle = tool.gameObject.AddComponent<HandleTarget>();
		}

		// `userBool` marks that the hide-indicator listener was added, so repeated calls add it
		// only once per tool.
		if (!toolHandle.userBool)
		{
            tool.onToolEnd.AddListener(() => {
                Messenger.DispatchEvent("event_hide_progress_indicator");
            });
            toolHandle.userBool = true;
        }

        // At or below 0.3 the image fades to clear over 0.5s instead of stepping further, and
        // `doneCallback` runs only after the tool's return tween ends.
        if (slotColor.a <= 0.3f)
        {
            slotColor.a = 0f;
            DOTween.To(() => slot.color, color => slot.color = color, Color.clear, 0.5f);
            tool.RemoveCurrentCollider(() => {
                if (autoBackPos)
                {
                    tool.drager.BackPosition();
                }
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
        else
        {
            // Below the threshold only the reduced colour is written back, so alpha persists
            // between calls.
            slot.color = slotColor;
        }
    }

    private void ShowParticle(Vector3 pos)
    {
        smallParticle.transform.position = pos;
        smallParticle.Play();
        AudioManager.Instance.PlaySoundEffect("UI/shiny");
    }

    private void ShowHandClickTip(Vector3 pos)
    {
        handClickTip.transform.position = pos;
        handClickTip.gameObject.SetActive(true);
    }

    private void ShowHandTip(Vector3 startPos,Vector3 endPos)
    {
        // Kills any running hint tween first so a new hint doesn't fight the old one. Six
        // one-second loops mean the hint hides itself after about six seconds.
        handUITip.DOKill();
        handUITip.transform.position = startPos;
        handUITip.gameObject.SetActive(true);
        handUITip.DOMove(endPos, 1f).SetLoops(6).OnComplete(() =>
        {
            handUITip.gameObject.SetActive(false);
        });
    }

    private void OnComplete()
    {
        _isFinished = true;
        doneParticle.Play();
        AudioManager.Instance.PlaySoundEffect("UI/shiny");
        // Delays Close by one second so the finish particle and sound can play.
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

    protected override void OnShow()
    {
        base.OnShow();
        // The first hint points from tool1, starting the sequence.
        ShowHandTip(tool1.transform.position,pos.transform.position);
    }

    protected override void OnClose()
    {
        base.OnClose();
        // Reports completion after base closing logic has run.
        Level3.LevelPageManager.Instance.gameViewController.OnHouseFinish(_isFinished);
    }
}
