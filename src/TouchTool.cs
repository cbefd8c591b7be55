/*
 * Wraps a child UITouchScale so touches raise OnTouchDown only while enabled; the tool starts
 * untouchable until SetTouchEnable(true), which must come after Start.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class TouchTool : MonoBehaviour {

    private UITouchScale _touchScale;

    public UnityEvent OnTouchDown;

    // Use this for initialization
    void Start () {
        _touchScale = GetComponentInChildren<UITouchScale>();
        _touchScale.onTouchDown.AddListener(TouchDown);
        _touchScale.GetComponent<Image>().raycastTarget = false;

        _touchScale.enabled = false;
    }

    void TouchDown()
    {
        // Drops touches while disabled, even if one arrives.
        if (!_touchScale.enabled) return;
        OnTouchDown.Invoke();
    }

    public void SetTouchEnable(bool enable)
    {
            _touchScale.enabled = enable;
        // Keeps the raycast flag in step with the component so that a disabled tool also stops
        // catching pointer hits.
        _touchScale.GetComponent<Image>().raycastTarget = enable;
    }
}
