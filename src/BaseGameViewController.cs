/*
 * Drives tool completion for a game view built on BaseView. SetToolDone, reached by name through
 * allToolsDic or directly with the object, updates the Canvas's BaseGameUIController bookkeeping
 * and plays feedback. After 0.2 s it sends OnComplete to the tool and counts the finished entries
 * in checkTools. When every entry is complete it locks all tools, sets AllToolDone and, 0.7 s
 * later, calls OnAllToolsDone on GamePageManager's current controller; otherwise, with
 * useToolInOrder, it unlocks the next entry. Start must run first, because these methods read
 * baseUIController.
 */
using System;
using System.Collections.Generic;
using Bone2D;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public abstract class BaseGameViewController : BaseView
{
    [HideInInspector]
    public static bool AllToolDone = false;

    [HideInInspector]
    private GameObject gameUIControllerObject;

    [HideInInspector]
    public BaseGameUIController baseUIController;

    [Header("是否按顺序使用工具")]
    public bool useToolInOrder;

    [Space]
    public Transform container;
    public Transform bg;
    [Space]
    public Armature mainArmature;
    
    protected abstract void OnAllToolsDone();

    [Space]
    public List<UIToolCompleteCheck> checkTools = new List<UIToolCompleteCheck>();

    [HideInInspector]
    public Dictionary<string, BaseTool> allToolsDic = new Dictionary<string, BaseTool>();    
    
    protected virtual void Start()
    {
        // Finds the object named "Canvas" and takes its BaseGameUIController; SetToolDone reads
        // it, so that object must exist before any tool is marked done.
        baseUIController = GameObject.Find("Canvas").GetComponent<BaseGameUIController>();
    }
    
    protected virtual void SetToolDone(string toolName, bool playSound = true, bool btnBookRotate = true, float delay = 0, bool enableTool = true)
    {
        var toolObject = allToolsDic[toolName].gameObject;
        SetToolDone(toolObject, playSound, btnBookRotate, delay, enableTool);
    }

    protected virtual void SetToolDone(GameObject t, bool playSound = true, bool btnBookRotate = true, float delay = 0, bool enableTool = true)
    {
        if(baseUIController.ToolBookDic.ContainsKey(t))
        {
            // The tool-book button spins only while this tool's flag is still false, and the flag
            // is set to true just below. A tool finished three times therefore spins the button
            // once, while its use count rises by three.
            if(!baseUIController.ToolBookDic[t] && btnBookRotate)
            {
                // SetRelative adds 360 degrees to the current angle, so the button turns one full
                // circle in 0.5 s after delay, then plays the sound and the particle system on its
                // first child.
                baseUIController.btnToolBook.transform.DORotate(new Vector3(0, 0, 360), 0.5f).SetRelative().OnComplete(() =>
                {
                    AudioManager.Instance.PlaySoundEffect("next_appear", 1);
                    baseUIController.btnToolBook.transform.GetChild(0).GetComponent<ParticleSystem>().Play();
                }).SetDelay(delay);
            }
            baseUIController.ToolBookDic[t] = true;
            baseUIController.ToolUseCountDic[t] = baseUIController.ToolUseCountDic[t] + 1;
        }
        if(playSound)
        {
            GamePageManager.gamePageInstance.PlayRandomSoundImmediately();
        }
        var img = t.GetComponent<Image>();
        if(img)
        {
            // The image takes no pointer hits during the 0.2 s wait; the callback turns them back
            // on after OnComplete has been sent.
            img.raycastTarget = false;
        }
        StartCoroutine(DelayCallBack(0.2f, () =>
        {
            t.SendMessage("OnComplete");
            if(img)
            {
                img.raycastTarget = true;
            }
            var count = 0;
            foreach(var c in checkTools)
            {
                if(c.Complete)
                {
                    count++;
                }
            }
            if(checkTools.Count == count)
            {
                LockAllTool();
                AllToolDone = true;
                StartCoroutine(DelayCallBack(0.7f, () =>
                {
                    GamePageManager.gamePageInstance.baseGameViewController.OnAllToolsDone();
                }));
            }
            else if(useToolInOrder)
            {
                // Picks the entry whose index equals the number already complete: with 2 of 5
                // complete it takes index 2, the third entry. That is the next unfinished entry
                // when entries finish in list order.
                var tool = checkTools[count];
                tool.SetTouchEnable(true);
                if(enableTool)
                {
                    // The tool is looked up by its GameObject name, so allToolsDic keys must match
                    // those names; EnableTool also marks it CouldUse.
                    EnableTool(tool.name);
                }
            }
        }));
    }

    /// <summary>
    /// Turns touch off without clearing CouldUse, so a later EnableTool restores every tool whose
    /// CouldUse is true.
    /// </summary>
    public void LockAllTool()
    {
        foreach (var tool in allToolsDic.Values)
        {
            if(tool.GetComponent<UIToolCompleteCheck>() != null)
            {
                tool.GetComponent<UIToolCompleteCheck>().SetTouchEnable(false);
            }
        }
    }
    
    public void EnableAllTool()
    {
        foreach (var tool in allToolsDic.Values)
        {
            if(tool.GetComponent<UIToolCompleteCheck>() != null)
            {
                tool.GetComponent<UIToolCompleteCheck>().SetTouchEnable(true);
            }
        }
    }
    
    /// <summary>
    /// Marks one tool usable, then sets each tool's touch state from its own CouldUse. Tools
    /// unlocked earlier stay touchable and all the others are turned off.
    /// </summary>
    public void EnableTool(string toolName)
    {
        allToolsDic[toolName].GetComponent<UIToolCompleteCheck>().CouldUse = true;
        foreach (var tool in allToolsDic.Values)
        {
            var toolCheck = tool.GetComponent<UIToolCompleteCheck>();
            if(toolCheck != null)
            {
                toolCheck.SetTouchEnable(toolCheck.CouldUse);
            }
        }
    }
    
    protected virtual void OnGameDone()
    {
        GamePageManager.gamePageInstance.SetLevelComplete();
    }

    protected void PlayParticle(ParticleSystem particle, float delay = 0, string soundPath = null, bool isLoop = false)
    {
        StartCoroutine(DelayCallBack(delay, () =>
        {
            // Checked when the delay ends, so a particle destroyed during the wait is skipped;
            // Stop before Play restarts an effect that is already playing.
            if (particle == null) return;
            particle.Stop();
            particle.Play();
            if (string.IsNullOrEmpty(soundPath)) return;
            if (isLoop)
            {
                AudioManager.Instance.PlayMusic(soundPath);
            }
            else
            {
                AudioManager.Instance.PlaySoundEffect(soundPath);
            }
        }));
    }
    
    protected void PlayParticle(ParticleSystem particle, float delay = 0, Action callBack = null)
    {
        StartCoroutine(DelayCallBack(delay, () =>
        {
            if (particle == null) return;
            particle.Stop();
            particle.Play();
            if(callBack != null) callBack();
        }));
    }

    protected void PlayBgMusicGently(string musicPath, bool isContinue = true)//缓慢播放
    {
        var audioSource = AudioManager.Instance.GetComponent<AudioSource>();
        // Fades the AudioManager's AudioSource from its current volume to 0 over 1 s, switches the
        // track, then fades back to 1 over 1 s, about 2 s in all; the explicit assignments pin the
        // end values.
        DOTween.To(() => audioSource.volume, x => audioSource.volume = x, 0f, 1f).OnComplete((() =>
            {
                audioSource.volume = 0f;
                AudioManager.Instance.PlayBgMusic(musicPath, isContinue);
                DOTween.To(() => audioSource.volume, x => audioSource.volume = x, 1f, 1f).OnComplete((() =>
                {
                    audioSource.volume = 1f;
                }));
            }
        ));
    }
}
