/*
 * Runs Program.Main with a saved level of 3 and volume 0, checks that both are applied and
 * HomePage opens, and after 1.5 seconds checks that an interstitial can be shown.
 */
using GoogleMobileAds.Api;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class LaunchTests : GameTest
{
    [Fact]
    public void TheStartReadsSavedLevelAndVolumeOpensHomePageAndHasItsAdsReady()
    {
        PlayerPrefs.SetInt("CurrentLv", 3);
        PlayerPrefs.SetInt("audio", 0);
        PlayerPrefs.Reload();
        MobileAds.fill = true;

        Assert.Equal(0, Program.Main());
        Assert.Equal(3, UnlockManager.currentLv);
        Assert.Equal(0f, AudioListener.volume);
        Assert.Equal("HomePage", SceneManager.GetActiveScene().name);

        // The launch scene's AdsManager has preloaded the interstitial for the first Play.
        PlayerLoop.Run(1.5f);
        Assert.True(AdsManager.Instance.ShowAds(AdType.Interstitial));
    }
}
