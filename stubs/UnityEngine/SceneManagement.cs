// Stand-in for the Unity engine (not here): scenes and WWW. Scenes are engine assets and are not here,
// so loading one ends the objects not kept by DontDestroyOnLoad and makes an empty scene of that name active.
using System;
using System.IO;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
        public GameObject[] GetRootGameObjects() =>
            GameObject.Scene.Where(g => g.transform.parent == null && !g.m_DontDestroy).ToArray();
    }

    public enum LoadSceneMode { Single, Additive }

    public static class SceneManager
    {
        static Scene s_Active = new Scene { name = "LaunchPage" };
        static string s_Pending;
        static AsyncOperation s_PendingOp;

        /// <summary>Raised after a scene is loaded, where the objects that the scene would hold can be made.</summary>
        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        static SceneManager()
        {
            PlayerLoop.s_OnEndOfFrame += LoadPending;
            PlayerLoop.s_OnReset += () => { s_Active = new Scene { name = "LaunchPage" }; s_Pending = null; s_PendingOp = null; };
        }

        public static Scene GetActiveScene() => s_Active;
        public static void LoadScene(string sceneName) => s_Pending = sceneName;
        public static void LoadScene(string sceneName, LoadSceneMode mode) => s_Pending = sceneName;
        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            s_Pending = sceneName;
            return s_PendingOp = new AsyncOperation();
        }

        static void LoadPending()
        {
            if (s_Pending == null || s_PendingOp != null && !s_PendingOp.allowSceneActivation) return;
            string name = s_Pending;
            var op = s_PendingOp;
            s_Pending = null; s_PendingOp = null;
            foreach (var go in GameObject.Scene.Where(g => g.transform.parent == null && !g.m_DontDestroy).ToList())
                Lifecycle.DestroyNow(go);
            s_Active = new Scene { name = name };
            PlayerLoop.s_LevelLoadTime = Time.time;
            Console.WriteLine("[scene] " + name + " loaded");
            sceneLoaded?.Invoke(s_Active, LoadSceneMode.Single);
            op?.Complete();
        }
    }
}

namespace UnityEngine
{
    /// <summary>Reads local files ("file://" addresses, as StreamingAssets are read); no network is reached.</summary>
    public class WWW : CustomYieldInstruction, IDisposable
    {
        public string url { get; }
        public byte[] bytes { get; }
        public string error { get; }
        public bool isDone => true;
        public override bool keepWaiting => false;
        public WWW(string url)
        {
            this.url = url;
            string path = url.StartsWith("file://") ? url.Substring(7) : url;
            try { bytes = File.ReadAllBytes(path); }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is ArgumentException) { error = "Couldn't open file " + path; bytes = new byte[0]; }
        }
        public string text => System.Text.Encoding.UTF8.GetString(bytes);
        public Texture2D texture { get { var t = new Texture2D(2, 2); if (error == null) t.LoadImage(bytes); return t; } }
        public Texture2D textureNonReadable => texture;
        public void Dispose() { }
    }
}
