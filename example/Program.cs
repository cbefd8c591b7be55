// The start: does the engine's part and no more. It creates the launch scene's objects (a
// GameObject with LaunchPageManager, and the AdsManager that keeps itself across scenes) and runs
// the stand-in player loop until the home page is up, printing what the game logs and each scene
// load.
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program
{
    public static int Main()
    {
        new GameObject("AdsManager").AddComponent<AdsManager>();
        new GameObject("LaunchPageManager").AddComponent<LaunchPageManager>();
        bool home = PlayerLoop.RunUntil(() => SceneManager.GetActiveScene().name == "HomePage" && Loading.current == null, 30);
        Debug.Log(home ? "[start] the home page is up" : "[start] the home page did not come up");
        return home ? 0 : 1;
    }
}
