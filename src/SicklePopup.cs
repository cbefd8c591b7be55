/*
 * Runs a mini-game in which five random items under MadicineGroup become targets, shown in the
 * BottomUI slots, with each target's collider registered on the sickle tool. Awake picks the
 * indices, and OnStart fills the slots and starts each target's particles. OnScikleHover handles a
 * hit: it moves the tool to the item, plays the cut animation, and jumps the item into the slot
 * with the matching name. After the fifth hit the popup plays its finish effects and closes two
 * seconds later. On close it tells the game view whether the task was completed.
 */
using Bone2D;
using DG.Tweening;
using Level3;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;


public class SicklePopup : BasePopUp
{
    public Transform MadicineGroup;
    public Transform BottomUI;
    public Transform ToolContainer;
    public CollisionTriggerTool ScikleTool;
    [Space]
    public RectTransform handClickTip;
    public RectTransform handUITip;
    public ParticleSystem doneParticle;
    private bool _isFinished;

    private int curMadicineIndex = 0;
    /// <summary>
    /// Replaced in Awake by every Collider2D under MadicineGroup; RandomMadicine indices go up to
    /// 8, so at least nine are expected.
    /// </summary>
    private Collider2D[] targets = new Collider2D[10];
    private List<int> indexs = new List<int>();
    /// <summary>
    /// Runs before OnStart, so the five indices exist by the time InitMadicine reads them.
    /// </summary>
    private void Awake()
    {
        targets = MadicineGroup.GetComponentsInChildren<Collider2D>();
        RandomMadicine();
    }


    protected override void OnStart()
    {
        base.OnStart();
        InitMadicine();
    }
    void Update()
    {

    }

    private void RandomMadicine()
    {
        while (true)
        {
            // The int overload excludes the upper bound, giving 0 to 8; repeats are rejected until
            // five distinct values are stored, e.g. draws 3, 7, 3, 0, 8, 1 keep 3, 7, 0, 8, 1.
            int index = Random.Range(0, 9);
            if (CheckIndexs(index))
            {
                indexs.Add(index);
                if (indexs.Count >= 5)
                {
                    break;
                }
            }
            else
            {
                continue;
            }
        }
    }

    private bool CheckIndexs(int curIndex)
    {
        foreach (var item in indexs)
        {
            if (curIndex == item)
            {
                return false;
            }
        }

        return true;
    }

    private void InitMadicine()
    {
        for (int i = 0; i < BottomUI.childCount; i++)
        {
            // Slot i uses the i-th chosen index, so BottomUI must have no more than five children.
            int targetIndex = indexs[i];
            var image = BottomUI.GetChild(i).GetComponent<Image>();
            ScikleTool.AddCollider(targets[targetIndex]);
            image.sprite = targets[targetIndex].GetComponentInParent<Image>().sprite;
            image.SetNativeSize();
            // The slot takes the target's parent name; OnScikleHover matches on this name to find
            // the slot for a hit item.
            image.name = targets[targetIndex].transform.parent.name;
            targets[targetIndex].transform.parent.GetComponentInChildren<ParticleSystem>().Play();
        }
    }

    /// <summary>
    /// Lets the voice line play only on the first hit.
    /// </summary>
    bool needPlay = true;
    public void OnScikleHover(CollisionTriggerTool tool)
    {
        Transform target = tool.currentCollider.transform;

        handUITip.gameObject.SetActive(false);

        Transform child = target.parent;
        Transform pos = null;
        foreach (Transform item in BottomUI)
        {
            if (item.name.Equals(child.name))
            {
                pos = item;
            }
        }

        tool.drager.OnTweenOverAction += (obj) => { tool.SetDragEnable(true); };

        if (needPlay)
        {
            AudioManager.Instance.PlaySoundEffect("Vo/43");
            needPlay = false;
        }

        target.parent.GetComponentInChildren<ParticleSystem>().Stop();
        AudioManager.Instance.PlaySoundEffect("rub", 1, 0.5f);
        // Counted when the hit happens; the jump callback of the fifth hit then triggers
        // OnComplete.
        curMadicineIndex++;
        child.SetParent(ToolContainer);
        CommonToolLogicManager.Instance.HandleMoveToTarget(tool, () =>
        {

            var toolArm = tool.GetComponentInChildren<Armature>();
            toolArm.PlayAnimation("animation", () =>
            {
                toolArm.PlayAnimation("NONE");

                tool.drager.BackPosition();
                tool.RemoveCurrentCollider(() =>
                {
                    tool.GetComponent<Image>().enabled = false;
                });

            });

            // After a 0.8 s delay the item jumps to its slot and is destroyed, and the slot image
            // tints to white.
            child.DOJump(pos.position, 3, 1, 1f).OnComplete(() =>
            {
                Destroy(child.gameObject);
                pos.GetComponent<Image>().DOColor(Color.white, 0.3f).OnComplete(() =>
                {
                    LevelPageManager.Instance.PlayQuanpingsmallParticleAt(pos.position);
                    if (curMadicineIndex >= 5)
                    {
                        OnComplete();
                    }
                });

            }).SetDelay(0.8f);
        }, 0.2f);

    }

    private void ShowHandClickTip(Vector3 pos)
    {
        handClickTip.transform.position = pos;
        handClickTip.gameObject.SetActive(true);
    }

    private void ShowHandTip(Vector3 startPos, Vector3 endPos)
    {
        // Kills earlier tweens so loops don't stack; SetRelative makes endPos an offset from
        // startPos, played six times.
        handUITip.DOKill();
        handUITip.transform.position = startPos;
        handUITip.gameObject.SetActive(true);
        handUITip.transform.DOMove(endPos, 1f).SetRelative().SetLoops(6).OnComplete(() =>
        {
            handUITip.gameObject.SetActive(false);
        });
    }

    private void OnComplete()
    {
        _isFinished = true;
        doneParticle.Play();
        AudioManager.Instance.PlaySoundEffect("UI/shiny");
        StartCoroutine(OnFinished());
    }


    IEnumerator OnFinished()
    {
        yield return new WaitForSeconds(2);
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

        handUITip.gameObject.SetActive(true);
        // Relative local offset of (-200, 300) repeated eight times, then the hint hides.
        handUITip.transform.DOLocalMove(new Vector3(-200, 300), 1f).SetRelative().SetLoops(8).OnComplete(() =>
        {
            handUITip.gameObject.SetActive(false);
        });
    }

    protected override void OnClose()
    {
        base.OnClose();
        // Passes false when the popup closes before all five items are collected.
        LevelPageManager.Instance.gameViewController.OnSickleFinish(_isFinished);

    }
}
