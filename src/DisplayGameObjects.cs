/*
 * Shows at most one child of this object at a time, chosen by displayIndex. Because the class also
 * runs in edit mode, Update reapplies the choice whenever the inspector value differs from the
 * last applied _displayIndex.
 */
using UnityEngine;

/// <summary>
/// 脚本控制当前GameObject字物体的显示方式
/// </summary>
[ExecuteInEditMode]
public class DisplayGameObjects : MonoBehaviour {

    public int displayIndex;
    private int _displayIndex;
    /// <summary>
    /// Adopts the first active child as the current index; when no child is active, both indices
    /// stay 0 and nothing changes.
    /// </summary>
    void Start () {
        for (int i = 0; i < this.transform.childCount; i++)
        {
            if (this.transform.GetChild(i).gameObject.activeSelf)
            {
                displayIndex = _displayIndex = i;
                break;
            }
        }
        
    }

    public void ChangeDisplayWithIndex(int index)
    {
        if (index >= 0 && index < this.transform.childCount)
        {
            _displayIndex = displayIndex = index;
            for (int i = 0; i < this.transform.childCount; i++)
            {
                Transform itemChild = this.transform.GetChild(i);
                itemChild.gameObject.SetActive(index == i);
            }
        }
        else
        {
            // An out-of-range index such as -1 hides every child and is still recorded, so Update
            // does not retry it.
            _displayIndex = displayIndex = index;
            for (int i = 0; i < this.transform.childCount; i++)
            {
                Transform itemChild = this.transform.GetChild(i);
                itemChild.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Returns the position of the first sibling that shares this object's name, or 0 when none
    /// matches; the object must have a parent.
    /// </summary>
    public static int GetIndexInParent(GameObject go)
    {
        int index = 0;
        for (int i = 0; i < go.transform.parent.childCount; ++i)
        {
            if (go.name == go.transform.parent.GetChild(i).name)
            {
                index = i;
                break;
            }
        }
        return index;
    }

    void Update () {
        if (_displayIndex != displayIndex)
        {
            ChangeDisplayWithIndex(displayIndex);
        }
    }
}
