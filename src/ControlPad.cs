/*
 * Gathers the touch-down, touch-up and click events of every UITouchScale under this object,
 * including inactive ones, and forwards them through its public Action callbacks. It keeps the
 * pressed pedals in press order, and each frame it reports the earliest one still held through
 * OnTouchDownHold.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

/// <summary>
/// 控制杆，加速减速转向
/// </summary>
public class ControlPad : MonoBehaviour {

    /// <summary>
    /// 按下
    /// </summary>
    public Action<UITouchScale> OnTouchDown;
    /// <summary>
    /// 抬起
    /// </summary>
    public Action<UITouchScale> OnTouchUp;
    /// <summary>
    /// 点击
    /// </summary>
    public Action<UITouchScale> OnClick;
    /// <summary>
    /// 按住
    /// </summary>
    public Action<UITouchScale> OnTouchDownHold;

    public RectTransform circleRect;
    protected UITouchScale circleTouch;
    public UGUIDrag circleDrag;
    public float radius = 0f;

    protected List<UITouchScale> currentTouch = new List<UITouchScale>();

    private void Awake()
    {
        circleRect = circleDrag.GetComponent<RectTransform>();

        // The drag validity check only logs the knob's anchored position and accepts every drag.
        circleDrag.DragValidCheckEvent += (UnityEngine.EventSystems.PointerEventData eventData) => {
            Debug.Log(circleRect.anchoredPosition.ToString());
            return true;
        };

        // Each pedal's down, up and click reach the pad.
        foreach (UITouchScale pedal in GetComponentsInChildren<UITouchScale>(true))
        {
            // foreach gives each iteration its own pedal variable, so each captured lambda reports
            // its own pedal.
            pedal.onTouchDown.AddListener(() => TouchDown(pedal));
            pedal.onTouchUp.AddListener(() => TouchUp(pedal));
            pedal.onTouchClick.AddListener(() => Click(pedal));
        }
    }
    private void TouchDown(UITouchScale touch)
    {
        if(OnTouchDown != null)
        {
            OnTouchDown(touch);
        }

        // Added after the callback runs. Pressing the same pedal twice without a release stores it
        // twice, and TouchUp removes only one copy.
        currentTouch.Add(touch);
    }
    private void TouchUp(UITouchScale touch)
    {
        if (OnTouchUp != null)
        {
            OnTouchUp(touch);
        }

        currentTouch.Remove(touch);
    }
    private void Click(UITouchScale touch)
    {
        if(OnClick != null)
        {
            OnClick(touch);
        }
    }

    private void Update()
    {
        if (currentTouch.Count > 0 && OnTouchDownHold != null)
        {
            {
                // Only the first pressed pedal is reported. With A then B held, A is sent each
                // frame until it is released, then B.
                OnTouchDownHold(currentTouch[0]);
            }
        }
    }
}
