// Stand-in for the Unity engine (not here): Debug, Application, PlayerPrefs (a file), Input, Screen,
// Resources (in memory), layers, text assets, curves, the inspector attributes and the enums the game names.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Debug
    {
        static void Write(LogType type, object message)
        {
            string text = message?.ToString() ?? "Null";
            Console.WriteLine(type == LogType.Log ? text : type + ": " + text);
            Application.Raise(text, type);
        }
        public static void Log(object message) => Write(LogType.Log, message);
        /// <summary>
        /// The context argument is ignored in this stub, unlike Unity, which uses it to point at
        /// that object in the editor.
        /// </summary>
        public static void Log(object message, Object context) => Write(LogType.Log, message);
        public static void LogWarning(object message) => Write(LogType.Warning, message);
        public static void LogWarning(object message, Object context) => Write(LogType.Warning, message);
        public static void LogError(object message) => Write(LogType.Error, message);
        public static void LogError(object message, Object context) => Write(LogType.Error, message);
        public static void LogException(Exception e) => Write(LogType.Exception, e);
        /// <summary>
        /// DrawLine has an empty body here, so nothing is drawn, unlike Unity, which shows the line
        /// in the Scene view.
        /// </summary>
        public static void DrawLine(Vector3 a, Vector3 b, Color c = default, float duration = 0) { }
    }

    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16 }

    public static class Application
    {
        public static bool isEditor => false;
        public static bool isPlaying => true;
        /// <summary>
        /// The platform is fixed as LinuxPlayer in this stub, whatever machine runs it, unlike
        /// Unity, which reports the platform actually running.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
        public static int targetFrameRate { get; set; } = -1;
        public static string dataPath => Path.Combine(AppContext.BaseDirectory, "Data");
        public static string streamingAssetsPath => Path.Combine(dataPath, "StreamingAssets");
        static string s_Persistent;
        public static string persistentDataPath
        {
            get
            {
                if (s_Persistent == null)
                {
                    // The folder comes from the GAME_PERSISTENT_DATA variable or else a temp
                    // folder named with the process id, so each run gets a fresh one unless the
                    // variable is set, unlike Unity, which keeps one folder per company and
                    // product across runs.
                    s_Persistent = Environment.GetEnvironmentVariable("GAME_PERSISTENT_DATA")
                        ?? Path.Combine(Path.GetTempPath(), "game-persistent-" + Environment.ProcessId);
                    Directory.CreateDirectory(s_Persistent);
                }
                return s_Persistent;
            }
        }
        public static event Action<string, string, LogType> logMessageReceived;
        /// <summary>
        /// The stack trace argument is always an empty string in this stub, unlike Unity, which
        /// passes the trace of the logging call.
        /// </summary>
        internal static void Raise(string text, LogType type) => logMessageReceived?.Invoke(text, "", type);
        /// <summary>
        /// OpenURL only logs the address here, unlike Unity, which opens it in the browser.
        /// </summary>
        public static void OpenURL(string url) => Debug.Log("OpenURL: " + url);
        /// <summary>
        /// Quit only logs and sets PlayerLoop.quitRequested here, unlike Unity, which closes the
        /// player.
        /// </summary>
        public static void Quit() { Debug.Log("Application.Quit"); PlayerLoop.quitRequested = true; }
    }

    public static class Screen
    {
        /// <summary>
        /// Width and height are fixed at 1334 by 750 and can be set here, unlike Unity, where both
        /// are read-only and give the real screen size.
        /// </summary>
        public static int width { get; set; } = 1334;
        public static int height { get; set; } = 750;
    }

    /// <summary>Kept in a file under Application.persistentDataPath, written on each change.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, string> s_Values;
        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt");

        static Dictionary<string, string> Values
        {
            get
            {
                if (s_Values != null) return s_Values;
                s_Values = new Dictionary<string, string>();
                if (File.Exists(FilePath))
                    foreach (var line in File.ReadAllLines(FilePath))
                    {
                        int tab = line.IndexOf('\t');
                        if (tab > 0) s_Values[Uri.UnescapeDataString(line.Substring(0, tab))] = Uri.UnescapeDataString(line.Substring(tab + 1));
                    }
                return s_Values;
            }
        }

        /// <summary>
        /// Each set rewrites the whole file at once, unlike Unity, which writes to disk on Save or
        /// on quit.
        /// </summary>
        static void Set(string key, string typed) { Values[key] = typed; Save(); }
        static string Get(string key, char type) => Values.TryGetValue(key, out var v) && v[0] == type ? v.Substring(2) : null;

        public static void SetInt(string key, int value) => Set(key, "i:" + value);
        public static void SetFloat(string key, float value) => Set(key, "f:" + value.ToString("R", System.Globalization.CultureInfo.InvariantCulture));
        public static void SetString(string key, string value) => Set(key, "s:" + value);
        public static int GetInt(string key, int defaultValue = 0) => Get(key, 'i') is string v ? int.Parse(v) : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0) => Get(key, 'f') is string v ? float.Parse(v, System.Globalization.CultureInfo.InvariantCulture) : defaultValue;
        public static string GetString(string key, string defaultValue = "") => Get(key, 's') ?? defaultValue;
        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static void DeleteAll() { Values.Clear(); Save(); }
        /// <summary>Reads the file again, as a new run of the game does.</summary>
        public static void Reload() { s_Values = null; }
        public static void Save() =>
            File.WriteAllLines(FilePath, Values.Select(p => Uri.EscapeDataString(p.Key) + "\t" + Uri.EscapeDataString(p.Value)));
    }

    public enum KeyCode { None = 0, Backspace = 8, Return = 13, Escape = 27, Space = 32, A = 97, Q = 113, Mouse0 = 323 }
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public int fingerId;
        public Vector2 position;
    }

    /// <summary>Holds what the example or a test sets; the key and button presses last one frame.</summary>
    public static class Input
    {
        static readonly HashSet<KeyCode> s_Held = new HashSet<KeyCode>(), s_Down = new HashSet<KeyCode>(), s_Up = new HashSet<KeyCode>();
        static readonly bool[] s_Buttons = new bool[3], s_ButtonsDown = new bool[3], s_ButtonsUp = new bool[3];
        public static Vector3 mousePosition { get; set; }
        public static Vector3 acceleration { get; set; }
        public static bool multiTouchEnabled { get; set; } = true;
        public static List<Touch> touchList { get; } = new List<Touch>();
        public static int touchCount => touchList.Count;
        public static Touch GetTouch(int i) => touchList[i];
        public static Touch[] touches => touchList.ToArray();

        public static bool GetKeyDown(KeyCode key) => s_Down.Contains(key);
        public static bool GetMouseButton(int button) => s_Buttons[button];
        public static bool GetMouseButtonDown(int button) => s_ButtonsDown[button];
        public static bool GetMouseButtonUp(int button) => s_ButtonsUp[button];

        public static void PressKey(KeyCode key) { s_Held.Add(key); s_Down.Add(key); }
        public static void SetMouseButton(int button, bool pressed)
        {
            if (s_Buttons[button] == pressed) return;
            s_Buttons[button] = pressed;
            if (pressed) s_ButtonsDown[button] = true; else s_ButtonsUp[button] = true;
        }

        internal static void EndFrame()
        {
            s_Down.Clear(); s_Up.Clear();
            Array.Clear(s_ButtonsDown, 0, 3); Array.Clear(s_ButtonsUp, 0, 3);
        }
        internal static void ResetAll()
        {
            EndFrame(); s_Held.Clear(); Array.Clear(s_Buttons, 0, 3); touchList.Clear();
            mousePosition = acceleration = Vector3.zero;
        }
    }

    /// <summary>What a Resources folder holds in Unity: the example and the tests place assets at their paths.</summary>
    public static class Resources
    {
        static readonly Dictionary<string, List<Object>> s_Assets = new Dictionary<string, List<Object>>();
        static Resources() { PlayerLoop.s_OnReset += () => s_Assets.Clear(); }

        public static void Add(string path, Object asset)
        {
            if (!s_Assets.TryGetValue(path, out var list)) s_Assets[path] = list = new List<Object>();
            asset.m_FromFile = true;
            list.Add(asset);
        }

        /// <summary>The assets here are only the objects placed at their paths, with nothing else to free.</summary>
        public static void UnloadAsset(Object assetToUnload) { }

        static Object Find(string path, Type type)
        {
            if (path == null || !s_Assets.TryGetValue(path, out var list)) return null;
            foreach (var o in list)
            {
                if (o == null) continue;
                if (type.IsInstanceOfType(o)) return o;
                if (o is GameObject go && typeof(Component).IsAssignableFrom(type)) { var c = go.GetComponent(type); if (c != null) return c; }
                if (o is Texture2D tex && type == typeof(Sprite)) { var s = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f)); s.m_FromFile = true; return s; }
            }
            return null;
        }

        public static Object Load(string path) => Find(path, typeof(Object));
        public static Object Load(string path, Type type) => Find(path, type);
        public static T Load<T>(string path) where T : Object => (T)Find(path, typeof(T));
        public static T[] LoadAll<T>(string path) where T : Object =>
            s_Assets.Where(p => p.Key == path || p.Key.StartsWith(path + "/")).SelectMany(p => p.Value).OfType<T>().Where(o => o != null).ToArray();
        public static ResourceRequest LoadAsync<T>(string path) where T : Object => LoadAsync(path, typeof(T));
        public static ResourceRequest LoadAsync(string path, Type type)
        {
            var r = new ResourceRequest { asset = Find(path, type) };
            // The request is complete on return, unlike Unity, where loading finishes on a later
            // frame.
            r.Complete();
            return r;
        }
    }

    public class ResourceRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }

    public struct LayerMask
    {
        public int value;
        static readonly string[] s_Names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };
        public static int NameToLayer(string name) => Array.IndexOf(s_Names, name);
        public static implicit operator int(LayerMask m) => m.value;
        public static implicit operator LayerMask(int v) => new LayerMask { value = v };
    }

    public class TextAsset : Object
    {
        readonly string m_Text;
        public TextAsset() : this("") { }
        public TextAsset(string text) { m_Text = text; }
        public string text => m_Text;
        public byte[] bytes => System.Text.Encoding.UTF8.GetBytes(m_Text);
        public override string ToString() => m_Text;
    }

    [Serializable]
    public struct Keyframe
    {
        public float time, value;
        public Keyframe(float time, float value) { this.time = time; this.value = value; }
    }

    [Serializable]
    public class AnimationCurve
    {
        public Keyframe[] keys;
        public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }
        public float Evaluate(float t)
        {
            if (keys == null || keys.Length == 0) return 0;
            if (t <= keys[0].time) return keys[0].value;
            for (int i = 1; i < keys.Length; i++)
                if (t <= keys[i].time)
                {
                    float s = (t - keys[i - 1].time) / (keys[i].time - keys[i - 1].time);
                    // Between two keys this stub eases with a smoothstep, unlike Unity, which
                    // interpolates by each key's tangents.
                    s = s * s * (3 - 2 * s);
                    return keys[i - 1].value + (keys[i].value - keys[i - 1].value) * s;
                }
            return keys[keys.Length - 1].value;
        }
        /// <summary>
        /// With no tangents kept, the curve eases in and out between the two keys here, unlike
        /// Unity, where Linear gives a straight line.
        /// </summary>
        public static AnimationCurve Linear(float t0, float v0, float t1, float v1) => new AnimationCurve(new Keyframe(t0, v0), new Keyframe(t1, v1));
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => Activator.CreateInstance<T>();
    }

    /// <summary>The Java bridge, so that the Android branch compiles; it never runs on this desktop player.</summary>
    public class AndroidJavaObject : IDisposable
    {
        public AndroidJavaObject(string className, params object[] args) { throw new PlatformNotSupportedException("Android only"); }
        public T GetStatic<T>(string field) => throw new PlatformNotSupportedException("Android only");
        public T Get<T>(string field) => throw new PlatformNotSupportedException("Android only");
        public T Call<T>(string method, params object[] args) => throw new PlatformNotSupportedException("Android only");
        public void Call(string method, params object[] args) => throw new PlatformNotSupportedException("Android only");
        public T CallStatic<T>(string method, params object[] args) => throw new PlatformNotSupportedException("Android only");
        public void CallStatic(string method, params object[] args) => throw new PlatformNotSupportedException("Android only");
        public void Dispose() { }
    }
    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }

    [AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public class SpaceAttribute : Attribute { public SpaceAttribute() { } public SpaceAttribute(float height) { } }
    [AttributeUsage(AttributeTargets.Field)] public class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
    [AttributeUsage(AttributeTargets.Field)] public class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }
    [AttributeUsage(AttributeTargets.Field)] public class TextAreaAttribute : Attribute { public TextAreaAttribute() { } public TextAreaAttribute(int min, int max) { } }
    [AttributeUsage(AttributeTargets.Field)] public class MultilineAttribute : Attribute { public MultilineAttribute() { } public MultilineAttribute(int lines) { } }
    [AttributeUsage(AttributeTargets.Method)] public class ContextMenu : Attribute { public ContextMenu(string name) { } }
    [AttributeUsage(AttributeTargets.Class)] public class ExecuteInEditMode : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public class DisallowMultipleComponent : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public class AddComponentMenu : Attribute { public AddComponentMenu(string menu) { } }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        internal Type m_Type0, m_Type1, m_Type2;
        public RequireComponent(Type t) { m_Type0 = t; }
        public RequireComponent(Type t, Type t1) { m_Type0 = t; m_Type1 = t1; }
        public RequireComponent(Type t, Type t1, Type t2) { m_Type0 = t; m_Type1 = t1; m_Type2 = t2; }
    }
}
