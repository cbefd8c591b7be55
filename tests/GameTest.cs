using System.Reflection;
using UnityEngine;

/// <summary>
/// Each test starts from an empty world: no objects, the clock at zero, no saved data.
/// </summary>
public abstract class GameTest
{
    protected GameTest()
    {
        PlayerLoop.Reset();
        Random.InitState(1);
        PlayerPrefs.DeleteAll();
        PlayerPrefs.Reload();
        UnlockManager.currentLv = 1;
        UnlockManager.full_version = "full_version";
        UnlockManager.all_content = "all_content";
        UnlockManager.all_level = "all_level";
        UnlockManager.no_ads = "no_ads";
        Loading.current = null;
        PluginManager.netAvailable = true;
        Screen.width = 1334;
        Screen.height = 750;
        typeof(PluginManager).GetField("m_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        ((System.Collections.IDictionary)typeof(Messenger).GetField("m_events", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
    }
}
