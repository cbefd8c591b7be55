/*
 * Runs a two-stage popup. First, each of three dragged items is moved onto its target, spun, and
 * its sprite is shown on the target and in the next UsedMadicine slot. After the third item, the
 * pestle becomes touchable. Dragging the pestle onto its target cross-fades the target image in
 * and the madicines images out, one step per HandleDisplayImage call, and reports progress to an
 * indicator. At full opacity the pestle returns, the popup closes one second later, and closing
 * reports whether the work finished.
 */
using System.Collections;
using DG.Tweening;
using Level1;
using UnityEngine;
using UnityEngine.UI;

public class MadicineController : BasePopUp {
    public Transform          ToolContainer;
    public GameObject         Mask;
    public UIToolCompleteCheck PestleTool;
    public Transform           Basket;

    [Space][SerializeField] public RectTransform handClickTip;
    public                         RectTransform handUITip;

    public ParticleSystem doneParticle;
    public Transform      UsedMadicine;

    public ParticleSystem madicineParticle;

    Sprite madicineSprite;
    /// <summary>
    /// Counts placed items and picks the UsedMadicine child to fill next, so UsedMadicine needs at
    /// least three children.
    /// </summary>
    int           finishNum = 0;

    bool _isFinished = false;

    public Image[] madicines = new Image[3];

    private void Awake() {
        // Clears the indicator progress under a key in the same tool-name-plus-target-name form
        // that HandleDisplayImage reports under.
        Messenger.DispatchEvent("event_clear_progress_indicator_progress", "PestleToolPestleTarget");
    }

    public void OnMadicineHover(CollisionTriggerTool tool) {
        Mask.SetActive(true);
        var currentTarget = tool.currentCollider.transform;
        handUITip.gameObject.SetActive(false);
        // The sprite is read here because the tool object is destroyed before it is copied to the
        // target and the used slot.
        madicineSprite = tool.GetComponent<Image>().sprite;
        CommonToolLogicManager.Instance.HandleMoveToTarget(tool, () => {
            // SetRelative adds two full turns to the current rotation over 0.8 seconds, instead of
            // rotating to an absolute angle.
            tool.transform.DORotate(new Vector3(0, 0, 720), 0.8f, RotateMode.Fast)
               .SetRelative()
               .OnComplete(() => {
                    AudioManager.Instance.PlaySoundEffect("drop");
                    // Unity destroys the object at the end of the frame, so the
                    // RemoveCurrentCollider call below still reaches the tool.
                    Destroy(tool.gameObject);
                    Level1.LevelPageManager.Instance.PlayQuanpingsmallParticleAt(Basket.position);
                    var targetImage = currentTarget.parent.GetComponent<Image>();
                    targetImage.sprite = madicineSprite;
                    targetImage.SetNativeSize();
                    targetImage.DOFade(1, 0.3f);

                    Mask.SetActive(false);
                    tool.RemoveCurrentCollider(() => {
                    });

                    // Example: the third placement fills child index 2, and finishNum then becomes
                    // 3.
                    var madicineImage = UsedMadicine.GetChild(finishNum).GetComponent<Image>();
                    madicineImage.sprite = madicineSprite;
                    madicineImage.SetNativeSize();
                    madicineImage.DOFade(1, 0.3f);


                    finishNum++;

                    // After the third item the pestle is unlocked, and the hand tip moves from the
                    // pestle to the basket.
                    if (finishNum >= 3) {
                        Mask.SetActive(true);
                        PestleTool.SetTouchEnable(true);
                        ShowHandTip(PestleTool.transform.position, Basket.position, 0.7f);
                    }
                });
        });
    }

    public void OnPestleHover(CollisionTriggerTool tool) {
        Transform     currentTarget = tool.currentCollider.transform;
        handUITip.gameObject.SetActive(false);

        // The callback runs only after the pestle's return tween ends. It turns off dragging,
        // starts the one-second close and removes the particle.
        HandleDisplayImage(tool, () => {
            tool.SetDragEnable(false);
            OnComplete();
            madicineParticle.Stop();
            Destroy(madicineParticle.gameObject);
        });
    }

    /// <summary>
    /// Each call raises the target's alpha by delta and sets every madicines image to
    /// madicines[0]'s alpha minus delta, so both fade in step. With the default 0.005 and a start
    /// alpha of 0, 200 calls reach 1. The new alpha is the progress sent to the indicator. At 1,
    /// the collider is removed (destroyed unless destoryCollider is false) and the tool is sent
    /// back. doneCallback fires when that return tween ends.
    /// </summary>
    public void HandleDisplayImage(
        CollisionTriggerTool tool,
        System.Action doneCallback,
        float delta = 0.005f,
        bool destoryCollider = true) {
        var          currentTarget = tool.currentCollider.transform;
        var          targetImage   = tool.currentCollider.transform.parent.GetComponent<Image>();
        Color        imgColor      = targetImage.color;
        imgColor.a += delta;
        Color madicineColor = madicines[0].color;
        madicineColor.a -= delta;
        // The position is saved before the collider is removed, so the particle below still plays
        // at the target.
        Vector3      lastPosition = currentTarget.position;
        float        progress     = imgColor.a;

        Messenger.DispatchEvent("event_show_progress_indicator", tool.name + currentTarget.name);
        Messenger.DispatchEvent("event_set_progress_indicator_progress", tool.name + currentTarget.name, progress);
        if (imgColor.a >= 1) {
            // Clamped so that overshooting, as in 0.998 + 0.005, still stores exactly full
            // opacity.
            imgColor.a = 1;
            tool.RemoveCurrentCollider(() => {
                tool.drager.BackPosition();
                tool.drager.OnTweenOverAction += (obj) => {
                    tool.StopSounds();
                    doneCallback.Invoke();
                };
            }, destoryCollider);
            GamePageManager.gamePageInstance.quanpingsmallParticle.transform.position = lastPosition;
            GamePageManager.gamePageInstance.quanpingsmallParticle.Play();
            AudioManager.Instance.PlaySoundEffect("UI/shiny");
        }

        targetImage.color            = imgColor;
        for (int i = 0; i < madicines.Length; i++) {
            madicines[i].color = madicineColor;
        }
    }

    /// <summary>
    /// DOKill stops any running tip tween first so restarts don't stack. The tip then slides from
    /// start to end six times and hides.
    /// </summary>
    void ShowHandTip(Vector3 startPos, Vector3 endPos, float during = 0.7f) {
        handUITip.DOKill();
        handUITip.position = startPos;
        handUITip.gameObject.SetActive(true);
        handUITip.DOMove(endPos, during).SetLoops(6)
           .OnComplete(() => {
                handUITip.gameObject.SetActive(false);
                handUITip.DOKill();
            });
    }

    void HideHandTip() {
        handUITip.gameObject.SetActive(false);
    }

    void OnComplete() {
        _isFinished = true;
        StartCoroutine(OnFinished());
    }

    IEnumerator OnFinished() {
        yield return new WaitForSeconds(1);
        Close();
    }

    protected override void OnUnlockContents() {
    }

    protected override IEnumerator Start() {
        return base.Start();
    }

    protected override void OnStart() {
        base.OnStart();
    }

    protected override void OnShow() {
        base.OnShow();
        // The tip runs from wherever the hand currently sits to the basket.
        ShowHandTip(handUITip.position, Basket.position, 0.7f);
    }

    /// <summary>
    /// Makes Close take effect only once, so the timed close after finishing can't repeat a close
    /// that already happened.
    /// </summary>
    bool couldClose = true;

    public override void Close() {
        if (!couldClose) {
            return;
        }

        couldClose = false;
        base.Close();
    }

    /// <summary>
    /// Reports false if the popup was closed before the pestle stage completed.
    /// </summary>
    protected override void OnClose() {
        base.OnClose();
        LevelPageManager.Instance.gameViewController.MadicineFinish(_isFinished);
    }
}
