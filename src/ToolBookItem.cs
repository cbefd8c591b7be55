/*
 * One row of the tool book: an icon sized to its sprite and a hook mark shown only when the tool
 * is done.
 */
using UnityEngine;
using UnityEngine.UI;

public class ToolBookItem : MonoBehaviour {

    public Image ToolIcon;
    public Image Hook;

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}

    public void RefreshItem(Sprite icon,bool isDone)
    {
        RefreshIcon(icon);
        ToolDone(isDone);
    }

    public void RefreshIcon(Sprite icon)
    {
        ToolIcon.sprite = icon;
        // The image takes the sprite's own pixel size.
        ToolIcon.SetNativeSize();
    }

    public void ToolDone(bool isDone)
    {
        if (isDone)
        {
            Hook.gameObject.SetActive(true);
        }
        else
        {
            Hook.gameObject.SetActive(false);
        }
    }
}
