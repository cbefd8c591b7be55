/*
 * Runs what happens when a dragged tool touches a target in a 2D scene. Each Handle method gets a
 * CollisionTriggerTool whose currentCollider is the touched target, moves forward some progress
 * for that target, and reports it through Messenger progress-indicator events. Progress is either
 * a counter kept in a HandleTarget component or the alpha of a SpriteRenderer, Image or
 * Bone2D.Slot. Past a threshold, the method removes the collider through RemoveCurrentCollider,
 * usually sends the tool's drager back, plays a particle and a sound, and hooks the caller's
 * callback to the drager's tween-end event. The rest of the methods only tween colours, move the
 * tool onto its target, or swap the tool's icon sprites.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;
using System;
using UnityEngine.UI;

public class CommonToolLogicManager : MonoBehaviour {
    
    /// <summary>
    /// Holds the single surviving component; it is written only in Awake.
    /// </summary>
    static CommonToolLogicManager m_instance;
    public static CommonToolLogicManager Instance {
        get {
            // Adding the component runs its Awake at once, and Awake stores m_instance. So the
            // first read builds the object and every later read returns the stored one.
            if (m_instance == null) {
                GameObject NewGo = new GameObject();
                return NewGo.AddComponent<CommonToolLogicManager>();
            }
            return m_instance;
        }
    }

    void Awake() //设置为单例不销毁
    {
        // A second copy, for example one placed in a scene loaded later, destroys its whole
        // GameObject, so only the first instance survives.
        if (m_instance != null) 
        {
            Destroy(gameObject);
            return;
        }
        name = "[CommonToolLogicManager]";
        m_instance = this;
        DontDestroyOnLoad(gameObject);
    }

    /// <summary>
    /// Meant to be called once per contact step. Each call adds delta to a counter stored on the
    /// target's HandleTarget, and the hook completes once the counter passes 0.98. All state lives
    /// on HandleTarget components added on demand to the target and to the tool, not in this class.
    /// </summary>
    public void HandleHookTool(CollisionTriggerTool tool, System.Action doneCallback, float delta =0.04f)
    {
        Transform targetTransform = tool.currentCollider.transform;

        Transform arrow = targetTransform.Find("Arrow");
        if (arrow)
            arrow.gameObject.SetActive(false);

        Transform uiArrow = targetTransform.Find("UIArrow");
        if (uiArrow)
            uiArrow.gameObject.SetActive(false);

        var handle = targetTransform.GetComponent<HandleTarget>();
        if (handle == null) 
        {
            handle = targetTransform.gameObject.AddComponent<HandleTarget>();
        }

        var toolHandle = tool.GetComponent<HandleTarget>();
        if(toolHandle == null) 
        {
            toolHandle = tool.gameObject.AddComponent<HandleTarget>();
        }
        // The tool's userBool marks that its onToolEnd listener for hiding the progress indicator
        // is registered. Without it, every call would add another listener. The erase methods
        // check the same flag on the same component, so whichever method runs first registers the
        // only listener.
        if(!toolHandle.userBool) 
        {
            tool.onToolEnd.AddListener(delegate () 
            {
                Messenger.DispatchEvent("event_hide_progress_indicator");
            });
            toolHandle.userBool = true;
        }
        Vector3 currentTargetPos = targetTransform.position;
        // The target's userBool blocks a new shake and clip sound while one is playing. It is
        // cleared when the 0.2 s shake completes, so repeated calls get at most one shake at a
        // time. The shake moves the parent's first child, not the collider object itself.
        if (!handle.userBool) 
        {
            handle.userBool = true;
            targetTransform.parent.GetChild(0).DOShakePosition(0.2f, new Vector3(0.2f, 0.1f, 0f), 30, 90, false, true).OnComplete(delegate () 
            {
                handle.userBool = false;
            });
            AudioManager.Instance.PlaySoundEffect("clip");
        }

        // userFloat starts at 0 on a freshly added HandleTarget. With the default delta of 0.04 it
        // reads 0.96 after 24 calls and about 1.0 after 25, so the 25th call is the first above
        // 0.98.
        handle.userFloat += delta;

        var currentProgress = handle.userFloat;

        if (currentProgress > 0.98f) 
        {
            // The finishing display is a child of the target's parent that has the same name as
            // the parent. A clone of it is made, placed and scaled to match, so the original can
            // be hidden while the clone plays the exit animation.
            Transform finallyTrans = targetTransform.parent.Find(targetTransform.parent.name);
            Transform finallyDisplay = GameObject.Instantiate<Transform>(finallyTrans);
            finallyDisplay.SetParent(targetTransform.parent);
            finallyDisplay.transform.localScale = finallyTrans.localScale;
            finallyDisplay.position = finallyTrans.position;
            // The clone spins a full turn and jumps 0.5 units down over 0.5 s. Its sprite starts
            // fading at 0.4 s and takes 0.1 s, so it is destroyed as both motion tweens end.
            finallyDisplay.DOLocalRotate(new Vector3(0, 0, 360), 0.5f, RotateMode.FastBeyond360).SetRelative();
            finallyDisplay.DOJump(new Vector3(0, -0.5f, 0), 1f, 1, 0.5f).SetRelative();
            finallyDisplay.GetComponent<SpriteRenderer>().DOFade(0f, 0.1f).SetDelay(0.4f).OnComplete(delegate () {
                GameObject.Destroy(finallyDisplay.gameObject);
            });
            // The real slot is hidden by clearing its colour and setting its display index to -1,
            // leaving only the animated clone on screen.
            var slot = targetTransform.GetComponentInParent<Bone2D.Slot>();
            slot.color = Color.clear;
            slot.displayIndex = -1;

            // Everything inside runs only when RemoveCurrentCollider invokes the callback. The
            // drager is sent back first, and doneCallback is tied to its tween-end event, so the
            // caller is notified after the tool has returned.
            tool.RemoveCurrentCollider(delegate () 
            {
                tool.drager.BackPosition();
                tool.drager.OnTweenOverAction += delegate (UGUIDrag obj) 
                {
                    doneCallback();
                };
                GamePageManager.gamePageInstance.quanpingsmallParticle.transform.position = currentTargetPos;
                GamePageManager.gamePageInstance.quanpingsmallParticle.Play();
                AudioManager.Instance.PlaySoundEffect("UI/shiny");
            });
        }
        // The indicator key joins the tool name and the target name, so each tool and target pair
        // has its own indicator. The value sent is the raw counter, which starts at delta on the
        // first call.
        Messenger.DispatchEvent<string>("event_show_progress_indicator", tool.name + targetTransform.name);
        Messenger.DispatchEvent<string, float>("event_set_progress_indicator_progress", tool.name + targetTransform.name, currentProgress);
    }
    /// <summary>
    /// Combing is tracked the same way as hooking, with a counter on the target's HandleTarget.
    /// Here the counter also picks which display of the parent slot is shown, so the hair changes
    /// look as the counter rises.
    /// </summary>
    public void HandleCombHair(CollisionTriggerTool tool,System.Action doneCallback) 
    {
        // Number of whole display steps the counter must pass; it is also the divisor that turns
        // the counter into a 0 to 1 progress value.
        int countTimes = 2;
        Transform targetTransform = tool.currentCollider.transform;

        Transform arrow = targetTransform.Find("Arrow");
        if (arrow)
            arrow.gameObject.SetActive(false);
        Transform uiArrow = targetTransform.Find("UIArrow");
        if (uiArrow)
            uiArrow.gameObject.SetActive(false);

        var handle = targetTransform.GetComponent<HandleTarget>();
        if (handle == null) 
        {
            handle = targetTransform.gameObject.AddComponent<HandleTarget>();
        }
        Vector3 currentTargetPos = targetTransform.position;

        Bone2D.Slot slot = targetTransform.parent.GetComponent<Bone2D.Slot>();

        // A fixed step of 0.01 per call, so completion needs about 200 calls.
        handle.userFloat += (0.01f);
        // Rounding maps the counter to display indices. It shows 0 below 0.5, 1 from 0.5 to below
        // 1.5, and 2 from 1.5 on. For example, a counter of 0.73 shows display 1.
        slot.displayIndex = Mathf.RoundToInt(handle.userFloat);
        // For example, a counter of 0.73 gives a progress of 0.365. The indicator here is keyed by
        // the tool name alone, unlike the other methods.
        var currentProgress = (handle.userFloat / countTimes);
        Messenger.DispatchEvent<string>("event_show_progress_indicator", tool.name);
        Messenger.DispatchEvent<string, float>("event_set_progress_indicator_progress", tool.name, currentProgress);

        // At completion the slot fades to clear over 0.5 s. The collider is removed, the tool
        // returns, and its sounds stop before doneCallback runs.
        if (handle.userFloat >= countTimes) 
        {
            DOTween.To(()=> slot.color, color => slot.color = color, Color.clear, 0.5f);
            tool.RemoveCurrentCollider(delegate () 
            {
                tool.drager.BackPosition();
                tool.drager.OnTweenOverAction += delegate (UGUIDrag obj) 
                {
                    tool.StopSounds();
                    doneCallback();
                };
            });
            // The particle and sound start immediately at the stored target position rather than
            // waiting for the collider removal callback.
            GamePageManager.gamePageInstance.quanpingsmallParticle.transform.position = currentTargetPos;
            GamePageManager.gamePageInstance.quanpingsmallParticle.Play();
            AudioManager.Instance.PlaySoundEffect("UI/shiny");
        }
    }
    /// <summary>
    /// Erases by lowering the alpha of the SpriteRenderer on the target's parent by delta on each
    /// call. The renderer's own colour is the only progress state, so it is read back at the start
    /// of every call.
    /// </summary>
    public void HandleEraseSpriteRenderer(CollisionTriggerTool tool, System.Action doneCallback, float delta = 0.005f, bool destoryCollider = true, bool autoBackPos = true) 
    {
        Transform targetTransform = tool.currentCollider.transform;

        Transform arrow = targetTransform.Find("Arrow");
        if (arrow)
            arrow.gameObject.SetActive(false);
        Transform uiArrow = targetTransform.Find("UIArrow");
        if (uiArrow)
            uiArrow.gameObject.SetActive(false);
        Vector3 currentTargetPos = targetTransform.position;

        SpriteRenderer slot = targetTransform.parent.GetComponent<SpriteRenderer>();
        Color targetColor = slot.color;

        // The lowered alpha is only a local copy. It is written back in the else branch, or
        // replaced by a fade tween once the threshold is reached.
        targetColor.a -= delta;
        // Maps alpha 1.0 to progress 0 and alpha 0.3 to progress 1. For example, alpha 0.65 gives
        // 1 - 0.35 / 0.7 = 0.5. Starting from full alpha with the default delta of 0.005, it takes
        // 140 calls to reach 0.3.
        var currentProgress = 1 - ((targetColor.a - 0.3f) / 0.7f);
        Messenger.DispatchEvent<string>("event_show_progress_indicator", tool.name + targetTransform.name);
        Messenger.DispatchEvent<string, float>("event_set_progress_indicator_progress", tool.name + targetTransform.name, currentProgress);

        HandleTarget toolHandle = tool.GetComponent<HandleTarget>();
        if (toolHandle == null) 
        {
            toolHandle = tool.gameObject.AddComponent<HandleTarget>();
        }
        if(!toolHandle.userBool) 
        {
            tool.onToolEnd.AddListener(delegate () 
            {
                Messenger.DispatchEvent("event_hide_progress_indicator");
            });
            toolHandle.userBool = true;
        }
        // Below 0.3 alpha the rest is tweened to fully clear over 0.5 s instead of being erased
        // step by step.
        if (targetColor.a <= 0.3f) 
        {
            targetColor.a = 0f;
            DOTween.To(() => slot.color, color => slot.color = color, Color.clear, 0.5f);
            // destoryCollider is passed on to RemoveCurrentCollider. autoBackPos only controls
            // whether the drager is sent back; doneCallback is still hooked to the drager's
            // tween-end event either way.
            tool.RemoveCurrentCollider(delegate () 
            {
                if(autoBackPos)
                    tool.drager.BackPosition();
                tool.drager.OnTweenOverAction += delegate (UGUIDrag obj) 
                {
                    tool.StopSounds();
                    doneCallback();
                };
            }, destoryCollider);
            GamePageManager.gamePageInstance.quanpingsmallParticle.transform.position = currentTargetPos;
            GamePageManager.gamePageInstance.quanpingsmallParticle.Play();
            AudioManager.Instance.PlaySoundEffect("UI/shiny");
        }
        else {
            slot.color = targetColor;
        }
    }
    /// <summary>
    /// Same alpha-based erase as the SpriteRenderer version, with the same 0.3 threshold and
    /// progress mapping, but it acts on a UI Image on the target's parent.
    /// </summary>
    public void HandleEraseImage(CollisionTriggerTool tool, System.Action doneCallback, float delta = 0.005f, bool destoryCollider = true, bool autoBackPos = true) 
    {
        Transform targetTransform = tool.currentCollider.transform;

        Transform arrow = targetTransform.Find("Arrow");
        if (arrow)
            arrow.gameObject.SetActive(false);
        Transform uiArrow = targetTransform.Find("UIArrow");
        if (uiArrow)
            uiArrow.gameObject.SetActive(false);
        Vector3 currentTargetPos = targetTransform.position;

        Image slot = targetTransform.parent.GetComponent<Image>();
        Color targetColor = slot.color;

        targetColor.a -= delta;
        var currentProgress = 1 - ((targetColor.a - 0.3f) / 0.7f);
        Messenger.DispatchEvent<string>("event_show_progress_indicator", tool.name + targetTransform.name);
        Messenger.DispatchEvent<string, float>("event_set_progress_indicator_progress", tool.name + targetTransform.name, currentProgress);

        HandleTarget toolHandle = tool.GetComponent<HandleTarget>();
        if (toolHandle == null) 
        {
            toolHandle = tool.gameObject.AddComponent<HandleTarget>();
        }
        if(!toolHandle.userBool) 
        {
            tool.onToolEnd.AddListener(delegate () 
            {
                Messenger.DispatchEvent("event_hide_progress_indicator");
            });
            toolHandle.userBool = true;
        }
        if (targetColor.a <= 0.3f) 
        {
            targetColor.a = 0f;
            DOTween.To(() => slot.color, color => slot.color = color, Color.clear, 0.5f);
            tool.RemoveCurrentCollider(delegate () 
            {
                if(autoBackPos)
                    tool.drager.BackPosition();
                tool.drager.OnTweenOverAction += delegate (UGUIDrag obj) 
                {
                    tool.StopSounds();
                    doneCallback();
                };
            }, destoryCollider);
            GamePageManager.gamePageInstance.quanpingsmallParticle.transform.position = currentTargetPos;
            GamePageManager.gamePageInstance.quanpingsmallParticle.Play();
            AudioManager.Instance.PlaySoundEffect("UI/shiny");
        }
        else {
            slot.color = targetColor;
        }
    }
        /// <summary>
        /// Same alpha-based erase again, applied to the Bone2D.Slot on the target's parent.
        /// </summary>
        public void HandleEraseSlot(CollisionTriggerTool tool,System.Action doneCallback, float delta = 0.005f, bool destoryCollider = true, bool autoBackPos = true) {
        Transform targetTransform = tool.currentCollider.transform;

        Transform arrow = targetTransform.Find("Arrow");
        if(arrow)
            arrow.gameObject.SetActive(false);
        Transform uiArrow = targetTransform.Find("UIArrow");
        if(uiArrow)
            uiArrow.gameObject.SetActive(false);
        Vector3 currentTargetPos = targetTransform.position;

        Bone2D.Slot slot = targetTransform.parent.GetComponent<Bone2D.Slot>();
        Color targetColor = slot.color;

        targetColor.a -= delta;
        var currentProgress = 1 - ((targetColor.a - 0.3f) / 0.7f);
        Messenger.DispatchEvent<string>("event_show_progress_indicator", tool.name + targetTransform.name);
        Messenger.DispatchEvent<string, float>("event_set_progress_indicator_progress", tool.name + targetTransform.name, currentProgress);
        
        HandleTarget toolHandle = tool.GetComponent<HandleTarget>();
        if (toolHandle == null) {
            toolHandle = tool.gameObject.AddComponent<HandleTarget>();
        }
        if(!toolHandle.userBool) {
            tool.onToolEnd.AddListener(delegate () {
                Messenger.DispatchEvent("event_hide_progress_indicator");
            });
            toolHandle.userBool = true;
        }
        if (targetColor.a <= 0.3f) {
            targetColor.a = 0f;
            DOTween.To(() => slot.color, color => slot.color = color, Color.clear, 0.5f);
            tool.RemoveCurrentCollider(delegate {
                if(autoBackPos)
                    tool.drager.BackPosition();

                tool.drager.OnTweenOverAction += delegate(UGUIDrag obj) {
                    tool.StopSounds();
                    doneCallback();
                };
            }, destoryCollider);
            GamePageManager.gamePageInstance.quanpingsmallParticle.transform.position = currentTargetPos;
            GamePageManager.gamePageInstance.quanpingsmallParticle.Play();
            AudioManager.Instance.PlaySoundEffect("UI/shiny");
        }else{
            slot.color = targetColor;
        }
    }
    /// <summary>
    /// Variant of the slot erase that does not send the drager back. It calls doneCallback at the
    /// threshold itself, not after a drager tween.
    /// </summary>
    public void HandleEraseSlot2(CollisionTriggerTool tool,System.Action doneCallback, float delta = 0.005f, bool destoryCollider = true) 
    {
        Transform targetTransform = tool.currentCollider.transform;

        Transform arrow = targetTransform.Find("Arrow");
        if(arrow)
            arrow.gameObject.SetActive(false);
        Transform uiArrow = targetTransform.Find("UIArrow");
        if(uiArrow)
            uiArrow.gameObject.SetActive(false);
        Vector3 currentTargetPos = targetTransform.position;

        Bone2D.Slot slot = targetTransform.parent.GetComponent<Bone2D.Slot>();
        Color targetColor = slot.color;

        targetColor.a -= delta;
        var currentProgress = 1 - ((targetColor.a - 0.3f) / 0.7f);
        Messenger.DispatchEvent<string>("event_show_progress_indicator", tool.name + targetTransform.name);
        Messenger.DispatchEvent<string, float>("event_set_progress_indicator_progress", tool.name + targetTransform.name, currentProgress);
        
        HandleTarget toolHandle = tool.GetComponent<HandleTarget>();
        if (toolHandle == null) 
        {
            toolHandle = tool.gameObject.AddComponent<HandleTarget>();
        }
        if(!toolHandle.userBool) 
        {
            tool.onToolEnd.AddListener(delegate () 
            {
                Messenger.DispatchEvent("event_hide_progress_indicator");
            });
            toolHandle.userBool = true;
        }
        if (targetColor.a <= 0.3f) 
        {
            targetColor.a = 0f;
            DOTween.To(() => slot.color, color => slot.color = color, Color.clear, 0.5f);
            // doneCallback runs before the collider is removed. The removal callback only hooks
            // stopping the tool's sounds to the drager's next tween end.
            doneCallback();

            tool.RemoveCurrentCollider(delegate () 
            {
                tool.drager.OnTweenOverAction += delegate(UGUIDrag obj) 
                {
                    tool.StopSounds();
                };
            }, destoryCollider);
            GamePageManager.gamePageInstance.quanpingsmallParticle.transform.position = currentTargetPos;
            GamePageManager.gamePageInstance.quanpingsmallParticle.Play();
            AudioManager.Instance.PlaySoundEffect("UI/shiny");
        }else{
            slot.color = targetColor;
        }
    }
    /// <summary>
    /// The reverse of erasing: each call raises the parent slot's alpha by delta. The alpha itself
    /// is the progress, and the reveal completes at full opacity. It does not hide Arrow or UIArrow
    /// children.
    /// </summary>
    public void HandleDisplaySlot(CollisionTriggerTool tool, System.Action doneCallback, float delta = 0.005f, bool destoryCollider = true)
    {
        Transform targetTransform = tool.currentCollider.transform;
        Bone2D.Slot slot = tool.currentCollider.transform.parent.GetComponent<Bone2D.Slot>();
        Color targetColor = slot.color;

        // Starting from alpha 0 with the default delta of 0.005, the reveal completes on the 200th
        // call. The sent progress is simply the new alpha.
        targetColor.a += delta;
        Vector3 currentTargetPos = targetTransform.position;
        var currentProgress = targetColor.a;
        Messenger.DispatchEvent<string>("event_show_progress_indicator", tool.name + targetTransform.name);
        Messenger.DispatchEvent<string, float>("event_set_progress_indicator_progress", tool.name + targetTransform.name, currentProgress);
        // Alpha is clamped to exactly 1 before the shared write below, so the slot ends fully
        // opaque.
        if (targetColor.a >= 1f) 
        {
            targetColor.a = 1f;
            tool.RemoveCurrentCollider(delegate () 
            {
                tool.drager.BackPosition();
                tool.drager.OnTweenOverAction += delegate (UGUIDrag obj) 
                {
                    tool.StopSounds();
                    doneCallback();
                };
            }, destoryCollider);
            GamePageManager.gamePageInstance.quanpingsmallParticle.transform.position = currentTargetPos;
            GamePageManager.gamePageInstance.quanpingsmallParticle.Play();
            AudioManager.Instance.PlaySoundEffect("UI/shiny");
        }
        // Written on every call, including the completing one, because this method has no fade
        // tween to take over the colour.
        slot.color = targetColor;
    }
    /// <summary>
    /// Same reveal as the slot version, acting on a UI Image on the target's parent.
    /// </summary>
    public void HandleDisplayImage(CollisionTriggerTool tool,System.Action doneCallback, float delta = 0.005f, bool destoryCollider = true) 
    {
        Transform targetTransform = tool.currentCollider.transform;
        Image slot = tool.currentCollider.transform.parent.GetComponent<Image>();
        Color targetColor = slot.color;

        targetColor.a += delta;
        Vector3 currentTargetPos = targetTransform.position;
        var currentProgress = targetColor.a;
        Messenger.DispatchEvent<string>("event_show_progress_indicator", tool.name + targetTransform.name);
        Messenger.DispatchEvent<string, float>("event_set_progress_indicator_progress", tool.name + targetTransform.name, currentProgress);
        if (targetColor.a >= 1f) 
        {
            targetColor.a = 1f;
            tool.RemoveCurrentCollider(delegate () 
            {
                tool.drager.BackPosition();
                tool.drager.OnTweenOverAction += delegate (UGUIDrag obj) 
                {
                    tool.StopSounds();
                    doneCallback();
                };
            }, destoryCollider);
            GamePageManager.gamePageInstance.quanpingsmallParticle.transform.position = currentTargetPos;
            GamePageManager.gamePageInstance.quanpingsmallParticle.Play();
            AudioManager.Instance.PlaySoundEffect("UI/shiny");
        }
        slot.color = targetColor;
    }
    /// <summary>
    /// Same reveal as the slot version, acting on a SpriteRenderer on the target's parent.
    /// </summary>
    public void HandleDisplaySpriteRenderer(CollisionTriggerTool tool,System.Action doneCallback, float delta = 0.005f, bool destoryCollider = true) {
        Transform targetTransform = tool.currentCollider.transform;
        SpriteRenderer slot = tool.currentCollider.transform.parent.GetComponent<SpriteRenderer>();
        Color targetColor = slot.color;

        targetColor.a += delta;
        Vector3 currentTargetPos = targetTransform.position;
        var currentProgress = targetColor.a;
        Messenger.DispatchEvent<string>("event_show_progress_indicator", tool.name + targetTransform.name);
        Messenger.DispatchEvent<string, float>("event_set_progress_indicator_progress", tool.name + targetTransform.name, currentProgress);
        if (targetColor.a >= 1f) {
            targetColor.a = 1f;
            tool.RemoveCurrentCollider(delegate () {
                tool.drager.BackPosition();
                tool.drager.OnTweenOverAction += delegate (UGUIDrag obj) {
                    tool.StopSounds();
                    doneCallback();
                };
            }, destoryCollider);
            GamePageManager.gamePageInstance.quanpingsmallParticle.transform.position = currentTargetPos;
            GamePageManager.gamePageInstance.quanpingsmallParticle.Play();
            AudioManager.Instance.PlaySoundEffect("UI/shiny");
        }
        slot.color = targetColor;
    }
    //移动到目的地，并不会删除脚本
    public void HandleMoveToTarget(CollisionTriggerTool tool, System.Action arrivedCallback, float duration = 0.2f, Vector3 offset = default(Vector3)) 
    {
        // Hides the target's hint arrows and turns off dragging. It then moves the tool so its
        // trigger point lands on the collider's position plus offset.
        Transform targetTransform = tool.currentCollider.transform;
        Transform arrow = targetTransform.Find("Arrow");
        if (arrow)
            arrow.gameObject.SetActive(false);
        Transform uiArrow = targetTransform.Find("UIArrow");
        if (uiArrow)
            uiArrow.gameObject.SetActive(false);

        tool.SetDragEnable(false);
        Vector3 currentTargetPos = targetTransform.position;
        // The gap between the collider and the drager's trigger point. Moving the tool by this
        // amount with SetRelative brings the trigger point, not the tool's pivot, onto the target.
        Vector3 deltaPos = tool.currentCollider.transform.position - tool.drager.triggerPos.transform.position;
        
        // A blocking layer is shown for the length of the move and removed in OnComplete, just
        // before arrivedCallback runs. Dragging stays off after arrival.
        BlockLayer.Show("BlockLayer2");
        tool.transform.DOMove(deltaPos + offset, duration).SetRelative().OnComplete(delegate ()
        {
            BlockLayer.Remove(0);
            arrivedCallback();
        });
    }
    //移动到目标，并播放动画， 不销毁脚本
    public void HandleMoveToTargetAndPlayAnimation(CollisionTriggerTool tool, System.Action doneCallback, string playAnim , string standbyAnim) 
    {
           // Reuses HandleMoveToTarget, then plays playAnim on the tool's child armature. When
           // that ends it switches to standbyAnim and plays the particle and sound at the target's
           // position. It then calls BlockLayer.Remove(0), sends the drager back, and hooks
           // doneCallback to the drager's tween-end event.
           Bone2D.Armature toolArmature = tool.GetComponentInChildren<Bone2D.Armature>();
        Transform targetTransform = tool.currentCollider.transform;
        Vector3 currentTargetPos = targetTransform.position;

        HandleMoveToTarget(tool, delegate () 
        {
            toolArmature.PlayAnimation(playAnim,delegate () 
            {
                toolArmature.PlayAnimation(standbyAnim);
                GamePageManager.gamePageInstance.quanpingsmallParticle.transform.position = currentTargetPos;
                GamePageManager.gamePageInstance.quanpingsmallParticle.Play();
                AudioManager.Instance.PlaySoundEffect("UI/shiny");
                BlockLayer.Remove(0);
                tool.drager.BackPosition();
                tool.drager.OnTweenOverAction += delegate(UGUIDrag obj) 
                {
                    doneCallback();
                }; 
            },0f);
        });
    }

    //对目标插槽涂色功能
    public void HandleSlotColorChange(CollisionTriggerTool tool, Color targetColor, System.Action callbackFunction, System.Action eachCallback, float duration = 0.3f, Bone2D.Slot parentSlot = null)
    {
        // Expects the target to have a child named Arrow, since Find's result is used without a
        // check. The collider is removed with destroy set to true. Its callback runs
        // callbackFunction before sending the drager back.
        Transform targetTransform = tool.currentCollider.transform;
        targetTransform.Find("Arrow").gameObject.SetActive(false);

        // When the caller gives no slot, the Bone2D.Slot on the collider's parent is coloured.
        if (parentSlot == null) {
            parentSlot = targetTransform.parent.GetComponent<Bone2D.Slot>();
        }
        tool.RemoveCurrentCollider(delegate()
        {
            callbackFunction();
            tool.drager.BackPosition();
        },true);
        // eachCallback runs synchronously on every call. callbackFunction waits for
        // RemoveCurrentCollider to invoke its callback.
        eachCallback();
        // After the tween, the exact target colour is assigned again in OnComplete, so the slot
        // ends on that value.
        DOTween.To(()=> parentSlot.color, c => parentSlot.color = c, targetColor, duration).OnComplete(delegate() {
            parentSlot.color = targetColor;
        });
    }
    public void HandleSpriteRenderColorChange(CollisionTriggerTool tool, Color targetColor, System.Action callbackFunction, System.Action eachCallback, float duration = 0.3f)
    {
        // Same flow as the slot colouring method, applied to the SpriteRenderer on the collider's
        // parent, with no override for the renderer.
        Transform targetTransform = tool.currentCollider.transform;
        targetTransform.Find("Arrow").gameObject.SetActive(false);

        SpriteRenderer parentSlot = targetTransform.parent.GetComponent<SpriteRenderer>();
        tool.RemoveCurrentCollider(delegate()
        {
            callbackFunction();
            tool.drager.BackPosition();
        },true);
        eachCallback();
        DOTween.To(()=> parentSlot.color, c => parentSlot.color = c, targetColor, duration).OnComplete(delegate() {
            parentSlot.color = targetColor;
        });
    }

    //对目标Slot插槽透明度变化
    public void HandleSlotAlphaChange(Bone2D.Slot parentSlot, Color targetColor, float duration = 0.3f,Action callBack = null)
    {
        // Tweens the whole colour, not just alpha, to targetColor. OnComplete assigns the exact
        // colour and then calls the optional callback.
        DOTween.To(() => parentSlot.color, c => parentSlot.color = c, targetColor, duration).OnComplete(delegate () 
        { 
            parentSlot.color = targetColor;
            if(callBack != null) 
            {
                callBack();
            }
        });
    }

    //对目标Armature插槽涂色
    public void HandleArmatureAlphaChange(Bone2D.Armature parentSlot, Color targetColor, float duration = 0.3f, Action callBack = null) 
    {
        // Same colour tween and final assignment as the slot helper, acting on an armature's
        // colour.
        DOTween.To(() => parentSlot.color, c => parentSlot.color = c, targetColor, duration).OnComplete(delegate ()
        {
            parentSlot.color = targetColor;
            if (callBack != null) 
            {
                callBack();
            }
        });
    }


    //对目标image插槽涂色
    public void HandleImageAlphaChange(Image parentSlot, Color targetColor, float duration = 0.3f, Action callBack = null)
    {
        // Same colour tween and final assignment, acting on a UI Image.
        DOTween.To(() => parentSlot.color, c => parentSlot.color = c, targetColor, duration).OnComplete(delegate () 
        {
            parentSlot.color = targetColor;
            if (callBack != null) 
            {
                callBack();
            }
        });
    }

    //SpriteRenderer
    public void HandleSpriteRendererAlphaChange(SpriteRenderer parentSlot, Color targetColor, float duration = 0.3f, Action callBack = null)
    {
        // Same colour tween and final assignment, acting on a SpriteRenderer.
        DOTween.To(() => parentSlot.color, c => parentSlot.color = c, targetColor, duration).OnComplete(delegate () 
        {
            parentSlot.color = targetColor;
            if (callBack != null) 
            {
                callBack();
            }
        });
    }



    //功能切换
    public void HandleScaleTool(Transform hideTool ,Transform showTool ,Action callBack = null) 
    {
        // Switches tools by disabling only the hidden tool's Image component, so its GameObject
        // stays active. The shown tool then pops from scale zero to one over 0.5 s with an
        // overshoot ease, and the optional callback runs when the pop ends.
        if(hideTool != null) 
        {
            hideTool.GetComponent<Image>().enabled = false;
        }

        // showTool must be non-null and carry an Image. Scaling to zero before activating keeps it
        // from showing for a frame at full size.
        showTool.transform.localScale = Vector3.zero;
        showTool.gameObject.SetActive(true);
        showTool.GetComponent<Image>().enabled = true;
        showTool.transform.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutBack).OnComplete(delegate ()
        {
            if(callBack !=null) 
            {
                callBack();
            }
        });
    }

    /// <summary>
    /// Puts the same sprite on the tool's own Image and on the Image of its first child, resizing
    /// both to the sprite's native size.
    /// </summary>
    public void HandleChangeIcon(BaseTool tool, Sprite icon)
    {
        var image1 = tool.GetComponent<Image>();
        var image2 = tool.transform.GetChild(0).GetComponent<Image>();

        image1.sprite = icon;
        image2.sprite = icon;

        image1.SetNativeSize();
        image2.SetNativeSize();

        // Applies the icon again after each drager tween ends. Handlers added here are never
        // removed, so repeated calls stack them. Multicast delegates run in subscription order, so
        // the icon from the most recent call is applied last.
        tool.drager.OnTweenOverAction += delegate (UGUIDrag obj)
        {
            image1.sprite = icon;
            image2.sprite = icon;
            image1.SetNativeSize();
            image2.SetNativeSize();
        };
    }
}
