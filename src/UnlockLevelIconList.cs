/*
 * While enabled, listens for the event_unlock_level message and calls Unlock(false) on each direct
 * child that has a ToolIconButton.
 */
using UnityEngine;
public class UnlockLevelIconList : MonoBehaviour {
	
	// Use this for initialization
	void Start () {
	
	}
    
	void OnEnable () {
        Messenger.AddListener("event_unlock_level", OnUnlockLevels);
	}

    void OnDisable()
    {
        // Removing the listener pairs with OnEnable, so a disabled list gets no unlock messages.
        Messenger.RemoveListener("event_unlock_level", OnUnlockLevels);
    }


    void OnUnlockLevels()
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            var childObj = transform.GetChild(i);
            var icon = childObj.GetComponent<ToolIconButton>();
            if (icon != null)
            {
               icon.Unlock(false);
            }

        }
    }
    

}
