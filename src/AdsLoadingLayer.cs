using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// A short loading overlay shown before an ad, so the ad does not cut into play at once; the
/// action (showing the ad) runs when it goes.
/// </summary>
public class AdsLoadingLayer : MonoBehaviour
{
    /// <summary>
    /// Whose loading art the overlay shows.
    /// </summary>
    public enum AdsLoadingStudio
    {
        Default,
    }

    public AdsLoadingStudio studio;

    public static void ShowAdsBlock(Action action, int seconds = 2, AdsLoadingStudio studio = AdsLoadingStudio.Default)
    {
        GameObject prefab = Resources.Load<GameObject>("AdsLoadingLayer");
        GameObject go = prefab != null ? Instantiate(prefab) : new GameObject();
        go.name = "AdsLoadingLayer";
        AdsLoadingLayer layer = go.GetComponent<AdsLoadingLayer>();
        if (layer == null)
        {
            layer = go.AddComponent<AdsLoadingLayer>();
        }
        layer.studio = studio;
        DontDestroyOnLoad(go);
        layer.StartCoroutine(layer.Block(action, seconds));
    }

    IEnumerator Block(Action action, int seconds)
    {
        BlockLayer.Show();
        yield return new WaitForSeconds(seconds);
        BlockLayer.Remove();
        Destroy(gameObject);
        if (action != null)
        {
            action();
        }
    }
}
