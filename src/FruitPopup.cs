/*
 * Runs a fruit task: the banana is tapped three times to peel it, then a knife is dragged onto
 * each fruit in turn, and each cut fruit is tapped to jump into the bowl. touchNum counts peel
 * taps and fruitNum counts fruits in the bowl. fruitNum picks both the next fruit to reveal and
 * the bowl slot to fill. Hand hints guide each step. After the third fruit the bowl lifts, effects
 * play, and the popup closes after 1 s. OnClose reports the result to the Level5 game view.
 */
using UnityEngine;
using DG.Tweening;

public class FruitPopup : BasePopUp
{
    public DisplaySpriteFrames BG;
    public Transform KnifeTool;
    public Transform fruit1;
    public Transform fruit2;
    public Transform fruit3;
    public Transform bowl;
    public SpriteTouch bananaTouch;

    public Bone2D.Slot[] bowlSlots = new Bone2D.Slot[3];
    public Bone2D.Slot BananaSlot1;
    public Bone2D.Slot BananaSlot2;

    public Transform pos;

    [Space]
    public RectTransform handClickTip;
    public RectTransform handUITip;
    public ParticleSystem smallParticle;
    public ParticleSystem doneParticle;

    private int finishNum = 0;
    private bool _isFinished = false;

    #region System

    void Awake()
    {
        // Banana taps are routed to OnBananaTouch; OnShow is what first enables the touch.
        bananaTouch.onDown.AddListener(OnBananaTouch);
    }

    private int touchNum = 0;
    private int fruitNum = 0;

    void OnBananaTouch()
    {
        AudioManager.Instance.PlaySoundEffect("LV5/peel");
        // Touch is switched off for each tap so another tap can't land before the peel frame
        // changes; it is re-enabled 0.5 s later.
        bananaTouch.touchEnable = false;
        HideHandClickTip();

        touchNum++;
        ShowParticle(bananaTouch.transform.position);
        // Example: tap 1 shows peel frame 1 and tap 2 shows frame 2. Tap 3 hides BananaSlot1 with
        // -1, shows BananaSlot2 and scales the knife in.
        if (touchNum < 3)
        {
            BananaSlot1.displayIndex = touchNum;
            StartCoroutine(DelayCallFunc(0.5f, () => {
                bananaTouch.touchEnable = true;
                ShowHandClickTip(bananaTouch.transform.position);
            }));
        }
        else
        {
            BananaSlot1.displayIndex = -1;
            BananaSlot2.displayIndex = 0;
            KnifeTool.DOScale(Vector3.one, 0.5f)
            .SetEase(Ease.OutBack)
            .OnComplete(() => {
                // Once the knife has grown in, a drag hint runs from the knife to pos.
                ShowHandTip(KnifeTool.position, pos.position);
            });
        }
    }

    /// <summary>
    /// Called when the knife reaches a fruit target; unlike the food popup, the Arrow child is
    /// optional here.
    /// </summary>
    public void OnKnifeHover(CollisionTriggerTool tool)
    {
        Transform currentTarget = tool.currentCollider.transform;
        Transform arrow = currentTarget.Find("Arrow");
        if (arrow)
        {
            arrow.gameObject.SetActive(false);
        }
        CommonToolLogicManager.Instance.HandleMoveToTarget(tool, () => {
            // Timing: the knife moves up 25 in 0.15 s, then runs six 0.15 s yoyo loops (0.9 s).
            // The chopping and the cut loop therefore end at about 1.05 s, while the 1.5 s
            // sideways move is still running.
            AudioManager.Instance.PlayMusic("LV5/cut", 1, true);
            tool.transform.DOLocalMoveY(25, 0.15f).SetRelative()
                .OnComplete(delegate {
                    tool.transform.DOLocalMoveY(-25, 0.15f).SetRelative().SetLoops(6, LoopType.Yoyo)
                    .OnComplete(() => {
                        AudioManager.Instance.StopMusicByPath("LV5/cut");
                    });
                });
            tool.transform.DOLocalMoveX(100, 1.5f).SetRelative()
                .OnComplete(delegate
                {
                    // When the 100-unit sideways move ends, the fruit's slot switches to frame 1
                    // and that fruit becomes tappable.
                    ShowParticle(currentTarget.position);
                    Bone2D.Slot slot = currentTarget.GetComponentInParent<Bone2D.Slot>();
                    slot.displayIndex = 1;
                    tool.drager.BackPosition();
                    EnableFruitTouch(currentTarget.transform);
                    tool.RemoveCurrentCollider(()=> {
                    },true);
                });
        }, 0.2f);
    }

    /// <summary>
    /// Finds the fruit's SpriteTouch through the armature that owns the cut target, so each knife
    /// target must sit under its fruit's armature.
    /// </summary>
    void EnableFruitTouch(Transform t)
    {
        Bone2D.Armature arm = t.GetComponentInParent<Bone2D.Armature>();
        SpriteTouch fruit = arm.GetComponentInChildren<SpriteTouch>();
        fruit.touchEnable = true;
        ShowHandClickTip(fruit.transform.position);
    }

    /// <summary>
    /// Scales the fruit to 30 times its size and jumps it in 1 s to a point 0.3 above the bowl.
    /// </summary>
    public void OnFruitTouch(Transform fruit)
    {
        AudioManager.Instance.PlaySoundEffect("drop");
        HideHandClickTip();
        fruit.DOScale(Vector3.one * 30, 1);
        fruit.DOJump(
            bowl.transform.position + new Vector3(0, 0.3f, 0), 
            2f, 1, 1f)
        .OnComplete(() => {
            AudioManager.Instance.PlaySoundEffect("place");
            Destroy(fruit.gameObject);
            // fruitNum is read before it is incremented, so bowlSlots fill in order from index 0
            // to 2, one per fruit.
            bowlSlots[fruitNum].displayIndex = 0;
            ShowParticle(bowl.position);
            fruitNum++;
            // Example: after the first fruit, fruitNum is 1, so fruit2 slides in and the knife
            // becomes draggable again. After the third fruit, the default branch lifts the bowl
            // and completes the task.
            switch (fruitNum)
            {
                case 1:
                    ShowFruit(fruit2);
                    KnifeTool.GetComponent<CollisionTriggerTool>().SetDragEnable(true);
                    ShowHandTip(KnifeTool.position, pos.position);
                    break;
                case 2:
                    ShowFruit(fruit3);
                    KnifeTool.GetComponent<CollisionTriggerTool>().SetDragEnable(true);
                    ShowHandTip(KnifeTool.position, pos.position);
                    break;
                default:
                    bowl.DOLocalMove(new Vector3(0, 150, 0), 0.5f)
                    .OnComplete(OnComplete);
                    break;
            }
        });
    }

    void ShowFruit(Transform fruit)
    {
        fruit.gameObject.SetActive(true);
        fruit.DOLocalMoveX(0, 0.5f)
            .SetEase(Ease.OutBack);
    }

    void ShowParticle(Vector3 pos)
    {
        smallParticle.transform.position = pos;
        smallParticle.Play();
        AudioManager.Instance.PlaySoundEffect("UI/shiny");
    }

    /// <summary>
    /// Kills any running hint tween first so the new hint doesn't compete with an old one. At the
    /// default 0.7 s, a hint lasts 4.2 s (6 loops) and then hides.
    /// </summary>
    void ShowHandTip(Vector3 startPos, Vector3 endPos, float during = 0.7f)
    {
        handUITip.DOKill();
        handUITip.position = startPos;
        handUITip.gameObject.SetActive(true);
        handUITip.DOMove(endPos, during)
            .SetLoops(6, LoopType.Restart)
            .OnComplete(() => {
                handUITip.gameObject.SetActive(false);
                handUITip.DOKill();
            });
    }

    void HideHandTip()
    {
        handUITip.gameObject.SetActive(false);
    }

    void ShowHandClickTip(Vector3 pos)
    {
        handClickTip.position = pos;
        handClickTip.gameObject.SetActive(true);
    }

    void HideHandClickTip()
    {
        handClickTip.gameObject.SetActive(false);
    }

    void OnComplete()
    {
        _isFinished = true;

        doneParticle.Play();
        AudioManager.Instance.PlaySoundEffect("UI/shiny");
        StartCoroutine(OnFinished());
    }

    System.Collections.IEnumerator OnFinished()
    {
        yield return new WaitForSeconds(1);
        Close();
    }
    #endregion

    protected override void OnUnlockContents()
    {
    }

    protected override System.Collections.IEnumerator Start()
    {
        // Points the base class at the Level5 game view before the base Start coroutine is
        // created.
        checkViewLoaded = Level5.LevelPageManager.Instance.gameViewController;
        return base.Start();
    }

    protected override void OnStart()
    {
        base.OnStart();
    }

    protected override void OnShow()
    {
        base.OnShow();
        bananaTouch.touchEnable = true;
        ShowHandClickTip(bananaTouch.transform.position);
    }

    /// <summary>
    /// Stops the looping cut sound in case the popup closes mid-cut, then reports completion.
    /// </summary>
    protected override void OnClose()
    {
        AudioManager.Instance.StopMusicByPath("LV5/cut");
        base.OnClose();
        Level5.LevelPageManager.Instance.gameViewController.OnFruitFinish(_isFinished);
    }
}
