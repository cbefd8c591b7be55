using UnityEngine;

/// <summary>
/// Resource paths.
/// </summary>
public static class ResManager
{
    /// <summary>
    /// WWW prefix of StreamingAssets; relative paths are appended to it directly.
    /// </summary>
    public static string streamingAssetPath
    {
        get
        {
            if (Application.platform == RuntimePlatform.Android)
            {
                return Application.streamingAssetsPath + "/";
            }
            return "file://" + Application.streamingAssetsPath + "/";
        }
    }
}
