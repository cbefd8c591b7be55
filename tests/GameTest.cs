using UnityEngine;

/// <summary>
/// Each test starts from an empty world: no objects, the clock at zero, no saved data.
/// </summary>
public abstract class GameTest
{
    protected GameTest()
    {
        PlayerLoop.Reset();
        PlayerPrefs.DeleteAll();
        PlayerPrefs.Reload();
        UnlockManager.currentLv = 1;
        Loading.current = null;
    }
}
