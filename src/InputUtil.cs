using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Input helpers.
/// </summary>
public static class InputUtil
{
    /// <summary>
    /// Whether the mouse (or first touch) is over the UI.
    /// </summary>
    public static bool CheckMouseOnUI()
    {
        if (EventSystem.current == null)
        {
            return false;
        }
        if (Input.touchCount > 0)
        {
            return EventSystem.current.IsPointerOverGameObject(Input.GetTouch(0).fingerId);
        }
        return EventSystem.current.IsPointerOverGameObject();
    }
}
