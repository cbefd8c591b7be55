/*
 * Runs a popup in which each dragged item, once moved onto its target, is destroyed and adds 0.17
 * to the alpha of the Bone2D.Slot above that target, with a sound and particle there. When the
 * slot's alpha reaches 1, a done effect plays and the popup closes one second later. Closing tells
 * the level's game view controller whether that point was reached.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;

public class WaterController : BasePopUp {
    public Transform ToolContainer;

    [Space][SerializeField] public RectTransform handClickTip;

    public RectTransform handUITip;

    public ParticleSystem smallParticle;
    public ParticleSystem doneParticle;
    public Transform      pos;


    Sprite madicineSprite;
    int           finishNum = 0;

    bool _isFinished = false;


    private void Awake() { }

    public void OnMadicineHover(CollisionTriggerTool tool) {
        var currentTarget = tool.currentCollider.transform;
        handUITip.gameObject.SetActive(false);

        CommonToolLogicManager.Instance.HandleMoveToTarget(tool, () => {
            Destroy(tool.gameObject);
            // The slot is found by searching up from the target, so the target must sit under a
            // Bone2D.Slot.
            var slot = currentTarget.GetComponentInParent<Bone2D.Slot>();
            var color = slot.color;
            color.a += 0.17f;
            slot.color =  color;
            AudioManager.Instance.PlaySoundEffect("LV1/water_dropping2");
            ShowParticle(currentTarget.position);

            // Example: from alpha 0, five drops give 0.85 and the sixth gives 1.02, which
            // finishes.
            if (slot.color.a >= 1) {
                OnComplete();
            }
        });
    }

    void ShowParticle(Vector3 pos) {
        AudioManager.Instance.PlaySoundEffect("UI/shiny");
        smallParticle.transform.position = pos;
        smallParticle.Play();
    }

    void ShowHandTip(Vector3 startPos, Vector3 endPos, float during = 1.2f) {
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

    /// <summary>
    /// It may be reached again if more items land after alpha reaches 1, so the effect and close
    /// can restart.
    /// </summary>
    void OnComplete() {
        _isFinished = true;
        doneParticle.Play();
        AudioManager.Instance.PlaySoundEffect("UI/shiny");
        StartCoroutine(OnFinished());
    }

    IEnumerator OnFinished() {
        yield return new WaitForSeconds(1);
        Close();
    }

    protected override void OnUnlockContents() {
    }

    protected override IEnumerator Start() {
        checkViewLoaded = Level1.LevelPageManager.Instance.gameViewController;
        return base.Start();
    }

    protected override void OnStart() {
        base.OnStart();
    }

    protected override void OnShow() {
        base.OnShow();
        // Points the hand from its current position to pos, looping more slowly than in the
        // medicine popup.
        ShowHandTip(handUITip.position, pos.position, 1.2f);
    }

    /// <summary>
    /// Reports false when the popup closes before the slot reaches full alpha.
    /// </summary>
    protected override void OnClose() {
        base.OnClose();
        Level1.LevelPageManager.Instance.gameViewController.WaterFinish(_isFinished);
    }
}
