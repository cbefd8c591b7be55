/*
 * Unlocks every direct child SpriteTouchLock when the message named by unlockEventName is
 * broadcast, listening only while this object is enabled.
 */
using UnityEngine;

public class UnlockSpriteLockList : MonoBehaviour
{
    /// <summary>
    /// Change this only while the object is disabled, because OnDisable removes the listener by the
    /// current name.
    /// </summary>
    public string unlockEventName = "event_unlock_level";

    // Use this for initialization
    void Start()
    {

    }

    private void OnEnable()
    {
        Messenger.AddListener(unlockEventName, OnUnlockEvent);
    }

    private void OnDisable()
    {
        Messenger.RemoveListener(unlockEventName, OnUnlockEvent);
    }

    private void OnUnlockEvent()
    {
        // Only direct children are visited; nested locks are not reached.
        for (int i = 0; i < transform.childCount; i++)
        {
            Transform child = transform.GetChild(i);
            SpriteTouchLock lockIcon = child.GetComponent<SpriteTouchLock>();
            if (lockIcon != null)
            {
                lockIcon.Unlock(false);
            }
        }
    }
}
