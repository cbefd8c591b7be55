/*
 * A popup where the player taps three guitar touch targets in a fixed order. Awake collects the
 * SpriteTouch children of the container and routes every onDown to one handler, and OnShow enables
 * the first target along with the hand tip. Each tap switches the parent Slot's display and moves
 * on to the next target. After the third tap it plays the done effects and closes a second later.
 * On close, the popup reports to the Level5 game view whether all three were tapped.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections;
using Level5;
using UnityEngine.UI;
using Bone2D;

public class GuitarPopup : BasePopUp
{
    [Space]
    public RectTransform handClickTip;

    public RectTransform handUITip;

    public ParticleSystem doneParticle;

    bool _isFinished = false;

    int touchNum = 0;
    
    /// <summary>
    /// Replaced in Awake by whatever SpriteTouch children the container has; the tap sequence
    /// indexes up to three of them.
    /// </summary>
    SpriteTouch[] touches = new SpriteTouch[3];
    
    void Awake()
    {
        touches = container.GetComponentsInChildren<SpriteTouch>();
        for (int i = 0; i < touches.Length; i++)
        {
            touches[i].onDown.AddListener(OnGuitarTouch);
        }
    }

    void OnGuitarTouch()
    {
        
        // The handler ignores which touch fired and acts on touches[touchNum], the one EnableTouch
        // last made touchable.
        AudioManager.Instance.PlaySoundEffect("drop", 1,0);
        touches[touchNum].touchEnable = false;
        handClickTip.gameObject.SetActive(false);
        touches[touchNum].transform.parent.GetComponent<Slot>().displayIndex = 0;
        LevelPageManager.Instance.PlayQuanpingsmallParticleAt(touches[touchNum].transform.position);

        touchNum++;
        // Three taps complete the popup. For example, after the tap on index 2, touchNum becomes 3
        // and OnComplete runs instead of a fourth target being enabled.
        if (touchNum>=3)
        {
            OnComplete();
        }
        else
        {
            EnableTouch(touches[touchNum]);
        }
    }

    void EnableTouch(SpriteTouch tool)
    {
        tool.touchEnable = true;
        handClickTip.position = tool.transform.position;
        handClickTip.gameObject.SetActive(true);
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
        yield return new WaitForSeconds(1);
        Close();
    }

    protected override void OnUnlockContents()
    {
        
    }

    protected override IEnumerator Start()
    {
        // checkViewLoaded is set before base.Start runs, so the base coroutine sees the Level5
        // game view.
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
        EnableTouch(touches[touchNum]);
    }

    protected override void OnClose()
    {
        base.OnClose();
        // Reports false when the popup closes before the third tap.
        LevelPageManager.Instance.gameViewController.OnGuitarFinish(_isFinished);
    }
}
