/*
 * Runs a drop-then-light task in a popup. Tools are dragged onto slot targets one at a time, and
 * after five drops a match is struck and dragged onto its target to start the fire. The shared
 * finishNum counter decides whether the next tool in ToolContainer or the match becomes touchable.
 * couldMatch lets the match be struck only once. Finishing plays effects and closes after a delay,
 * and OnClose reports the result to the Level5 game view.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class FoodPopup : BasePopUp
{
    public Transform ToolContainer;
    public Bone2D.Slot holder_front;
    public UIToolCompleteCheck MatchTool;
    public ParticleSystem Fire;

    [Space]
    public RectTransform handClickTip;
    public RectTransform handUITip;
    public ParticleSystem doneParticle;

    /// <summary>
    /// Counts dropped tools; when it reaches 5 the match is unlocked instead of the next tool.
    /// </summary>
    private int finishNum = 0;
    /// <summary>
    /// Set only in OnComplete, so OnClose reports false if the popup is closed before the fire is
    /// lit.
    /// </summary>
    private bool _isFinished = false;

    #region System

    /// <summary>
    /// Guards OnMatchTake so the strike animation starts at most once per popup.
    /// </summary>
    private bool couldMatch = true;

    void Awake()
    {
    }

    /// <summary>
    /// Called when a dragged tool reaches a target. The target is captured up front so every later
    /// callback works on the same transform.
    /// </summary>
    public void OnToolHover(CollisionTriggerTool tool)
    {
        Transform currentTarget = tool.currentCollider.transform;
        // Re-enables dragging whenever the drager's tween-over event fires; a handler is added on
        // each hover.
        tool.drager.OnTweenOverAction += (obj) =>
        {
            tool.SetDragEnable(true);
        };
        CommonToolLogicManager.Instance.HandleMoveToTarget(tool, () =>
        {
            // After the 0.2 s move, spins two full turns over 0.8 s relative to the current angle.
            // It then hides the tool image and shows the item in the target's slot.
            tool.transform.DORotate(new Vector3(0, 0, 720), 0.8f, RotateMode.FastBeyond360).SetRelative()
            .OnComplete(delegate {
                AudioManager.Instance.PlaySoundEffect("drop");
                tool.GetComponent<Image>().enabled = false;
                Bone2D.Slot slot = currentTarget.GetComponentInParent<Bone2D.Slot>();
                slot.displayIndex = 0;
                tool.drager.BackPosition();
                // A drop on holder_back also switches holder_front to its first display.
                if (currentTarget.parent.name.Equals("holder_back"))
                {
                    holder_front.displayIndex = 0;
                }
                Level5.LevelPageManager.Instance.PlayQuanpingsmallParticleAt(currentTarget.position);
                tool.RemoveCurrentCollider(() => {
                    // Taken out of ToolContainer first: Destroy takes effect at the end of the
                    // frame, and the first child must be the next item.
                    tool.transform.SetParent(null);
                    Destroy(tool.gameObject);
                    finishNum++;
                    // Example: the fifth drop makes finishNum 5, so the match is unlocked. On
                    // drops one to four, the new first child of ToolContainer is unlocked, which
                    // relies on the tool having been detached above.
                    if (finishNum >= 5)
                    {
                        MatchTool.SetTouchEnable(true);
                    }
                    else
                    {
                        ToolContainer.GetChild(0).GetComponent<UIToolCompleteCheck>().SetTouchEnable(true);
                    }
                }, true);
            });
            
        }, 0.2f);
    }

    /// <summary>
    /// Final step: the lit match reaching its target stops the match loop, destroys the match,
    /// lights Fire and completes the task.
    /// </summary>
    public void OnMatchHover(CollisionTriggerTool tool)
    {
        Transform currentTarget = tool.currentCollider.transform;
        
        currentTarget.Find("Arrow").gameObject.SetActive(false);
        CommonToolLogicManager.Instance.HandleMoveToTarget(tool, () => {
            Level5.LevelPageManager.Instance.PlayQuanpingsmallParticleAt(currentTarget.position);
            AudioManager.Instance.StopMusicByPath("match_fire");
            Destroy(tool.gameObject);
            Fire.Play();
            AudioManager.Instance.PlaySoundEffect("grill");
            OnComplete();
        }, 0.2f);
    }

    public void OnMatchTake(Bone2D.Armature toolArm)
    {
        if (!couldMatch)
        {
            return;
        }
        couldMatch = false;
        AudioManager.Instance.PlaySoundEffect("match", 1, 0.8f);
        // The particle, the clickTool flag and the looping match_fire sound are applied only after
        // the 2_match animation finishes.
        toolArm.PlayAnimation("2_match", () =>
        {
            ParticleSystem particle = MatchTool.GetComponentInChildren<ParticleSystem>();
            particle.Play();
            MatchTool.clickTool = false;
            AudioManager.Instance.PlayMusic("match_fire", 1, true);
        });
    }


    void OnComplete()
    {
        _isFinished = true;

        doneParticle.Play();
        AudioManager.Instance.PlaySoundEffect("UI/shiny");
        StartCoroutine(OnFinished());
    }

    /// <summary>
    /// Waits 2 s, queues the fire's stop-and-destroy for 0.5 s later, then closes.
    /// </summary>
    System.Collections.IEnumerator OnFinished()
    {
        yield return new WaitForSeconds(2);
        StartCoroutine(DelayCallFunc(0.5f, () => {
            Fire.Stop();
            Destroy(Fire.gameObject);
        }));
        Close();
    }
    #endregion

    protected override void OnUnlockContents()
    {
    }

    protected override System.Collections.IEnumerator Start()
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
        handUITip.gameObject.SetActive(true);
        // The hint moves (150, 300) relative to its start and repeats 8 times, each loop starting
        // over, then hides.
        handUITip.transform.DOLocalMove(new Vector3(150, 300, 0), 1).SetRelative().SetLoops(8)
        .OnComplete(() => {
            handUITip.gameObject.SetActive(false);
        });
    }

    /// <summary>
    /// Stops both looping sounds before the base close, then reports completion to the Level5 view
    /// controller.
    /// </summary>
    protected override void OnClose()
    {
        AudioManager.Instance.StopMusicByPath("match_fire");
        AudioManager.Instance.StopSoundEffect("grill");
        base.OnClose();
        Level5.LevelPageManager.Instance.gameViewController.OnFoodFinish(_isFinished);
    }
}
