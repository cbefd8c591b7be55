/*
 * Plays sound clips loaded from Resources through AudioManager, optionally with a caption and a
 * completion callback. PlaySoundEffectWithText keeps one callback per resource path and gives
 * AudioManager a closure that runs ExcuteCallBack for that path. Skip is subscribed to
 * EVENT_SKIP_TEXT while the component is enabled, and ends one pending entry early by running its
 * callback and stopping its sound.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;

public class AudioHelper : MonoBehaviour {
    #region single
    private static AudioHelper m_instance;
    #endregion
    public BottomText bottomText;
    /// <summary>
    /// Creates a host GameObject when none exists yet; AddComponent runs Awake at once, which
    /// records the new component in m_instance for later reads.
    /// </summary>
    public static AudioHelper Instance
    {
        get
        {
            if (m_instance == null)
            {
                GameObject go = new GameObject();
                go.name = "AudioHelper";
                return go.AddComponent<AudioHelper>();
            }

            return m_instance;
        }
    }
    Dictionary<string, Action> _soundEffectCallBack = new Dictionary<string, Action>();
    void Awake()
    {
        if (m_instance != null)
        {
            Destroy(this.gameObject);
            return;
        }

        this.name = "[AudioHelper]";
        m_instance = this;
    }

    public float PlaySoundEffect(string resourcePath, float volume = 1f, float delay = 0f)
    {
        AudioClip audioClip = (AudioClip)Resources.Load(resourcePath, typeof(AudioClip));
        if (audioClip)
        {
            audioClip.name = resourcePath;
            AudioManager.Instance.PlaySoundEffect(audioClip, volume, delay);
            return audioClip.length;
        }
        else
        {
            Debug.LogWarning("Sound not found: " + resourcePath);
        }
        return 0f;
    }

    public float PlaySoundEffectWithText(string resourcePath, string text, bool dirRight = true,Action callBack = null)
    {
        // Each path has one pending callback: a path still waiting is played again from the start,
        // its earlier sound stopped and its callback replaced.
        if (_soundEffectCallBack.ContainsKey(resourcePath))
        {
            AudioManager.Instance.StopSoundEffect(resourcePath);
        }
        // Stored even when callBack is null, so the path still counts as pending for Skip and for
        // the replacement check above.
        _soundEffectCallBack[resourcePath] = callBack;
        AudioClip audioClip = (AudioClip)Resources.Load(resourcePath, typeof(AudioClip));
        if (audioClip)
        {
            audioClip.name = resourcePath;
            AudioManager.Instance.PlaySoundEffectWithCallBack(audioClip, 1f, 0.3f, ()=> {
                ExcuteCallBack(resourcePath);
            });
            if (bottomText != null)
            {
                // The caption stays up for half the clip length, e.g. 2 seconds for a 4-second
                // clip. An empty text shows nothing here, but the event branch below still
                // dispatches it.
                if (text != string.Empty)
                {
                    bottomText.ShowText(text, audioClip.length / 2f, dirRight);
                }
                
            }
            else
            {
                Messenger.DispatchEvent<string, float>("EVENT_SHOW_TIMELINE_TEXT", text, audioClip.length / 2f);
            }
            return audioClip.length;
        }
        else
        {
            Debug.LogWarning("Sound not found: " + resourcePath);
            // A missing clip runs the callback at once, so callers waiting on it still go on.
            ExcuteCallBack(resourcePath);
        }
        return 0f;
    }

    /// <summary>
    /// Runs and then removes the callback for a path. An unknown path does nothing, and a stored
    /// null is removed without a call.
    /// </summary>
    void ExcuteCallBack(string key)
    {
        Action callBack = null;
        bool success = _soundEffectCallBack.TryGetValue(key, out callBack);
        if (callBack != null)
        {
            callBack();
        }
        if (success)
        {
            _soundEffectCallBack.Remove(key);
        } 
    }
    void OnEnable()
    {
        Messenger.AddListener("EVENT_SKIP_TEXT", Skip);
    }
    void OnDisable()
    {
        Messenger.RemoveListener("EVENT_SKIP_TEXT", Skip);
    }
    public void Skip()
    {
        if (_soundEffectCallBack.Count == 0)
        {
            return;
        }
        // Takes whichever key the dictionary enumerates first, runs its callback, then stops that
        // path's sound.
        string key = _soundEffectCallBack.Keys.First();
        ExcuteCallBack(key);
        AudioManager.Instance.StopSoundEffect(key);
    }

}
