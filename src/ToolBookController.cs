/*
 * A popup that lists the tools used in a game and ticks the finished ones. Awake copies the UI
 * controller's tool dictionary into ToolBookData entries. A coroutine then sets every item's icon
 * and, after a second, ticks the done ones one by one. The book closes itself once all tools are
 * done, and Close does its closing work only once.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using UnityEngine.UI;
using System.Linq;
using DG.Tweening;

public class ToolBookController : BasePopUp
{
    private BaseGameUIController baseUIController;

    public Transform CloseBtn;

    bool isClosed = false;

    [Space]
    public ToolBookItem[] ToolItems = new ToolBookItem[5];

    List<ToolBookData> ToolDatas = new List<ToolBookData>();


    void Update()
    {
        if (BaseGameViewController.AllToolDone)
        {
            Close();
        }
    }
    
    void Awake()
    {
        baseUIController = GameObject.Find("Canvas").GetComponent<BaseGameUIController>();
        // The child items found here replace the five-slot default array, so their order decides
        // which entry each one shows.
        ToolItems = GetComponentsInChildren<ToolBookItem>();
        Init();
        StartCoroutine(RefreshToolBooks());
    }

    void Init()
    {        
        var count = -1;

        foreach (GameObject obj in baseUIController.ToolBookDic.Keys)
        {
            count += 1;
            ToolBookData data = new ToolBookData();
            // Icons are matched to dictionary entries by position, and an entry past the end of
            // BookIcons keeps a null icon.
            if (count < baseUIController.BookIcons.Count)
                data.Icon = baseUIController.BookIcons[count];
            data.isDone = baseUIController.ToolBookDic[obj];

            ToolDatas.Add(data);
        }
    }

    IEnumerator RefreshToolBooks()
    {
        // Each item is paired with the entry at the same index, so there must be at least as many
        // entries as items.
        for (int i = 0; i < ToolItems.Length; i++)
        {
            ToolItems[i].RefreshIcon(ToolDatas[i].Icon);
        }

        yield return new WaitForSeconds(1f);

        for (int i = 0;i < ToolItems.Length;i++)
        {
            if (ToolDatas[i].isDone)
            {
                // The 0.15 s wait comes before each tick, so the ticks appear in sequence, each
                // with a sound.
                yield return new WaitForSeconds(0.15f);
                AudioManager.Instance.PlaySoundEffect("right", 1);
                ToolItems[i].ToolDone(ToolDatas[i].isDone);
            }
        }
    }

    public void OnCollisionEnter()
    {
    }

    public void OnCollisionOut()
    {
    }

    void OnComplete()
    {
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
        return base.Start();
    }

    protected override void OnStart()
    {
        base.OnStart();
    }

    protected override void OnShow()
    {
        base.OnShow();
    }

    protected override void OnClose()
    {
        base.OnClose();
    }

    public override void Close()
    {
        AudioManager.Instance.PlaySoundEffect("UI/button", 1);

        // Update calls Close every frame once all tools are done, and this flag lets the closing
        // steps run only once.
        if (isClosed)
            return;

        base.Close();

        Sequence seq = DOTween.Sequence();
        // The close button squashes to 0.86, overshoots to 1.14, then settles at 1, taking about
        // 0.42 s in all.
        seq.Append(CloseBtn.DOScale(new Vector3(0.86f, 0.86f, 1), 0.125f));
        seq.Append(CloseBtn.DOScale(new Vector3(1.14f, 1.14f, 1), 0.125f));
        seq.Append(CloseBtn.DOScale(new Vector3(1f, 1f, 1f), 1f / 6f));
        seq.Play();

        baseUIController.couldShowBook = true;

        isClosed = true;
    }
}

class ToolBookData
{
    public Sprite Icon;
    public bool isDone;
}
