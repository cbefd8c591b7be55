using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// A sprite with a collider that answers a touch: onDown is raised when it is touched, while
/// touchEnable is on.
/// </summary>
public class SpriteTouch : MonoBehaviour
{
    public bool touchEnable = true;

    public UnityEvent onDown = new UnityEvent();

    void OnMouseDown()
    {
        if (touchEnable)
        {
            onDown.Invoke();
        }
    }
}
