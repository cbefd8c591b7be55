/*
 * Unlocks every direct child ToolIconButton when "event_unlock_content" is broadcast, listening
 * only while this object is enabled.
 */
using UnityEngine;

public class UnlockToolIconList : MonoBehaviour
{
	// Use this for initialization
	void Start ()
    {
	
	}

    private void OnEnable()
    {
        Messenger.AddListener("event_unlock_content", OnUnlockContents);
    }

    private void OnDisable()
    {
        Messenger.RemoveListener("event_unlock_content", OnUnlockContents);
    }

    private void OnUnlockContents()
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            Transform child = transform.GetChild(i);
            // Children without a ToolIconButton are skipped; grandchildren are never checked.
            ToolIconButton icon = child.GetComponent<ToolIconButton>();
            if (icon != null)
            {
                icon.Unlock(false);
            }
        }
    }
}
