using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The scene-change overlay. It waits the given delay, loads the scene, stays up nextDelay more
/// seconds, then removes itself and tells the new scene's page through OnLoadingRemoved.
/// </summary>
public class Loading : MonoBehaviour
{
    /// <summary>
    /// The overlay that is up, or null when none is.
    /// </summary>
    public static Loading current;

    public bool isLaunchLoading;

    public float nextDelay = 0.5f;

    string m_scene;
    float m_delay;

    public static Loading Create(string scene, float delay = 0)
    {
        GameObject prefab = Resources.Load<GameObject>("Loading");
        GameObject go = prefab != null ? Instantiate(prefab) : new GameObject();
        go.name = "Loading";
        Loading loading = go.GetComponent<Loading>();
        if (loading == null)
        {
            loading = go.AddComponent<Loading>();
        }
        loading.m_scene = scene;
        loading.m_delay = delay;
        DontDestroyOnLoad(go);
        current = loading;
        return loading;
    }

    IEnumerator Start()
    {
        yield return new WaitForSeconds(m_delay);
        yield return SceneManager.LoadSceneAsync(m_scene);
        yield return new WaitForSeconds(nextDelay);

        if (current == this)
        {
            current = null;
        }
        Destroy(gameObject);
        foreach (BasePageManager page in FindObjectsOfType<BasePageManager>())
        {
            page.SendMessage("OnLoadingRemoved", SendMessageOptions.DontRequireReceiver);
        }
    }
}
