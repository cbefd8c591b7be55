using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays the background music on its own AudioSource, looping tracks by path and one-shot sound
/// effects. Sounds are Resources paths; a path with no clip plays nothing, and a callback still
/// comes.
/// </summary>
public class AudioManager : MonoBehaviour
{
    private static AudioManager m_instance;
    public static AudioManager Instance
    {
        get
        {
            if (m_instance == null)
            {
                GameObject go = new GameObject("[AudioManager]");
                go.AddComponent<AudioSource>();
                m_instance = go.AddComponent<AudioManager>();
            }
            return m_instance;
        }
    }

    AudioSource m_bgSource;
    float m_bgMusicVolume = 1f;
    Dictionary<string, AudioSource> m_music = new Dictionary<string, AudioSource>();
    List<AudioSource> m_effects = new List<AudioSource>();

    public float bgMusicVolume
    {
        get { return m_bgMusicVolume; }
        set
        {
            m_bgMusicVolume = value;
            m_bgSource.volume = value;
        }
    }

    void Awake()
    {
        m_instance = this;
        m_bgSource = GetComponent<AudioSource>();
        if (m_bgSource == null)
        {
            m_bgSource = gameObject.AddComponent<AudioSource>();
        }
        DontDestroyOnLoad(gameObject);
    }

    #region Background music
    public void PlayBgMusic(AudioClip clip, bool loop)
    {
        if (clip == null)
        {
            return;
        }
        m_bgSource.clip = clip;
        m_bgSource.loop = loop;
        m_bgSource.volume = m_bgMusicVolume;
        m_bgSource.Play();
    }

    public void PlayBgMusic(string path, bool loop)
    {
        PlayBgMusic(Resources.Load<AudioClip>(path), loop);
    }
    #endregion

    #region Music by path
    /// <summary>
    /// Plays a track on its own source, keyed by its path. A track already playing goes on unless
    /// restart is set.
    /// </summary>
    public void PlayMusic(string path, float volume = 1f, bool loop = true, bool restart = false)
    {
        AudioClip clip = Resources.Load<AudioClip>(path);
        if (clip == null)
        {
            return;
        }
        AudioSource source;
        if (!m_music.TryGetValue(path, out source) || source == null)
        {
            source = NewSource("[Music] " + path);
            m_music[path] = source;
        }
        source.volume = volume;
        source.loop = loop;
        if (restart || !source.isPlaying || source.clip != clip)
        {
            source.clip = clip;
            source.Play();
        }
    }

    public void StopMusicByPath(string path)
    {
        AudioSource source;
        if (m_music.TryGetValue(path, out source))
        {
            m_music.Remove(path);
            if (source != null)
            {
                source.Stop();
                Destroy(source.gameObject);
            }
        }
    }
    #endregion

    #region Sound effects
    public void PlaySoundEffect(string path, float volume = 1f, float delay = 0f)
    {
        PlaySoundEffect(Resources.Load<AudioClip>(path), volume, delay);
    }

    public void PlaySoundEffect(AudioClip clip, float volume = 1f, float delay = 0f)
    {
        PlaySoundEffectWithCallBack(clip, volume, delay, null);
    }

    /// <summary>
    /// Plays the effect and calls back when it ends; a stopped effect does not call back. Returns
    /// the clip's length, 0 when there is no clip, in which case the callback comes after the delay.
    /// </summary>
    public float PlaySoundEffectWithCallBack(string path, float volume, float delay, Action callBack)
    {
        return PlaySoundEffectWithCallBack(Resources.Load<AudioClip>(path), volume, delay, callBack);
    }

    public float PlaySoundEffectWithCallBack(AudioClip clip, float volume, float delay, Action callBack)
    {
        AudioSource source = null;
        if (clip != null)
        {
            source = NewSource("[Effect] " + clip.name);
            source.clip = clip;
            source.volume = volume;
            source.loop = false;
            source.PlayDelayed(delay);
            m_effects.Add(source);
        }
        StartCoroutine(AfterEffect(source, delay + (clip != null ? clip.length : 0f), callBack));
        return clip != null ? clip.length : 0f;
    }

    /// <summary>
    /// Stops the effects playing the clip of that name.
    /// </summary>
    public void StopSoundEffect(string clipName)
    {
        foreach (AudioSource source in m_effects.ToArray())
        {
            if (source.clip.name == clipName)
            {
                source.Stop();
                m_effects.Remove(source);
                Destroy(source.gameObject);
            }
        }
    }

    IEnumerator AfterEffect(AudioSource source, float time, Action callBack)
    {
        bool hasSource = source != null;
        yield return new WaitForSeconds(time);
        if (hasSource)
        {
            if (!m_effects.Contains(source))
            {
                yield break;
            }
            m_effects.Remove(source);
            Destroy(source.gameObject);
        }
        if (callBack != null)
        {
            callBack();
        }
    }
    #endregion

    AudioSource NewSource(string name)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(transform);
        return go.AddComponent<AudioSource>();
    }
}
