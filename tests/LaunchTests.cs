using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class LaunchTests : GameTest
{
    [Fact]
    public void LaunchReadsSavedLevelAndVolumeThenOpensHomePage()
    {
        PlayerPrefs.SetInt("CurrentLv", 3);
        PlayerPrefs.SetInt("audio", 0);
        PlayerPrefs.Reload();

        new GameObject("LaunchPageManager").AddComponent<LaunchPageManager>();
        PlayerLoop.Run(0.5f);

        Assert.Equal(3, UnlockManager.currentLv);
        Assert.Equal(0f, AudioListener.volume);
        Assert.NotNull(Loading.current);

        PlayerLoop.Run(2f);
        Assert.Equal("HomePage", SceneManager.GetActiveScene().name);
        Assert.Null(Loading.current);
    }
}
