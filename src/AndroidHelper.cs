using UnityEngine;

/// <summary>
/// Android native bridge.
/// </summary>
public static class AndroidHelper
{
    /// <summary>
    /// The Java IAP manager; its static field platformCode names the store.
    /// </summary>
    public static AndroidJavaClass getIapManagerAndroidObject()
    {
        return new AndroidJavaClass("com.storysdk.iap.IapManager");
    }
}
