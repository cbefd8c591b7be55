using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Builds what the scenes and prefabs would hold for a job, since the engine's assets are not here.
/// </summary>
public static class World
{
    public static GameObject Canvas()
    {
        var go = new GameObject("Canvas", typeof(Canvas));
        go.tag = "Canvas";
        return go;
    }

    public static Camera MainCamera()
    {
        var go = new GameObject("Main Camera");
        go.tag = "MainCamera";
        go.transform.position = new Vector3(0, 0, -10);
        return go.AddComponent<Camera>();
    }

    /// <summary>A child object with the given components, under the parent when one is given.</summary>
    public static GameObject Child(Transform parent, string name, params Type[] components)
    {
        var go = new GameObject(name);
        if (parent != null) go.transform.SetParent(parent, false);
        foreach (var t in components) go.AddComponent(t);
        return go;
    }

    public static T Child<T>(Transform parent, string name) where T : Component => Child(parent, name, typeof(T)).GetComponent<T>();

    /// <summary>A prefab root, placed at its Resources path; its children are made with Child.</summary>
    public static GameObject Prefab(string path, params Type[] components)
    {
        var go = GameObject.CreateAsset(path);
        foreach (var t in components) go.AddComponent(t);
        Resources.Add(path, go);
        return go;
    }

    /// <summary>A sound of that length at its Resources path.</summary>
    public static AudioClip Sound(string path, float seconds)
    {
        var clip = AudioClip.Create(path, (int)(seconds * 44100), 1, 44100, false);
        Resources.Add(path, clip);
        return clip;
    }

    /// <summary>Whether a sound from that Resources path is playing now.</summary>
    public static bool Playing(string path) =>
        System.Linq.Enumerable.Any(UnityEngine.Object.FindObjectsOfType<AudioSource>(), s => s.clip != null && s.clip.name == path && s.isPlaying);

    /// <summary>Builds the scene's objects once that scene is loaded, as the scene asset would hold them.</summary>
    public static void OnSceneLoaded(string scene, Action build)
    {
        Action<Scene, LoadSceneMode> handler = null;
        handler = (s, mode) =>
        {
            if (s.name != scene) return;
            SceneManager.sceneLoaded -= handler;
            build();
        };
        SceneManager.sceneLoaded += handler;
    }

    /// <summary>What the game logs from now on.</summary>
    public static List<string> Logs()
    {
        var logs = new List<string>();
        Application.logMessageReceived += (text, stack, type) => logs.Add(text);
        return logs;
    }

    /// <summary>The names of the Messenger events of a kind sent from now on.</summary>
    public static List<string> Events(params string[] names)
    {
        var heard = new List<string>();
        foreach (var name in names)
        {
            string n = name;
            Messenger.AddListener(n, () => heard.Add(n));
        }
        return heard;
    }

    /// <summary>Moves the mouse to a world point, pressing or releasing its button, for one frame.</summary>
    public static void Mouse(Vector3 world, bool? pressed = null)
    {
        Input.mousePosition = Camera.main.WorldToScreenPoint(world);
        if (pressed.HasValue) Input.SetMouseButton(0, pressed.Value);
        PlayerLoop.Step();
    }

    /// <summary>A tap on a sprite with a collider.</summary>
    public static void Tap(Component target)
    {
        Mouse(target.transform.position, true);
        Mouse(target.transform.position, false);
    }

    /// <summary>A tap on a uGUI object as the engine sends it: pointer down, up and click, with no drag.</summary>
    public static void Click(Component target)
    {
        var e = new PointerEventData(EventSystem.current);
        foreach (var h in target.GetComponents<IPointerDownHandler>()) h.OnPointerDown(e);
        foreach (var h in target.GetComponents<IPointerUpHandler>()) h.OnPointerUp(e);
        foreach (var h in target.GetComponents<IPointerClickHandler>()) h.OnPointerClick(e);
    }

    /// <summary>A pointer event at a world point.</summary>
    public static PointerEventData Pointer(Vector3 world) => new PointerEventData(EventSystem.current) { position = Camera.main.WorldToScreenPoint(world) };

    /// <summary>A drag begun as the engine begins it: pointer down, then begin drag once the pointer moves.</summary>
    public static void BeginDrag(UGUIDrag drag, PointerEventData e)
    {
        drag.OnPointerDown(e);
        drag.OnBeginDrag(e);
    }

    public static Image Image(Transform parent, string name) => Child<Image>(parent, name);
    public static Text Text(Transform parent, string name) => Child<Text>(parent, name);
}
