using System;
using UnityEngine;

/// <summary>
/// Base of the scene pages: the home page, the story page and the levels. It finds the page's UI
/// and view controllers, starts the page's preload, passes the purchase messages on, gates a locked
/// level behind the scene lock, plays the full-screen sparkles and praise voices, and records a
/// finished level.
/// </summary>
public class GamePageManager : BasePageManager
{
    public static GamePageManager gamePageInstance;

    /// <summary>
    /// Set in the scene: the GameView is switched off until the level starts, and a switched-off
    /// object is not found.
    /// </summary>
    public BaseGameUIController baseGameUIController;
    public BaseGameViewController baseGameViewController;

    [HideInInspector]
    public int currentLevelIndex;

    [Header("Full-screen particles")]
    public ParticleSystem quanpingsmallParticle;
    public ParticleSystem[] quanpingBigParticles = new ParticleSystem[0];
    public ParticleSystem[] quanpingSmallParticles = new ParticleSystem[0];

    [Header("Praise voices (Resources paths)")]
    public string[] praiseSounds = new string[0];

    protected virtual void Awake()
    {
        gamePageInstance = this;
        // A level played before may have left its tools all done.
        BaseGameViewController.AllToolDone = false;
        currentLevelIndex = GetLevelIndex();
        if (baseGameUIController == null)
        {
            baseGameUIController = FindObjectOfType<BaseGameUIController>();
        }
        if (baseGameViewController == null)
        {
            baseGameViewController = FindObjectOfType<BaseGameViewController>();
        }
    }

    protected virtual void Start()
    {
        Init();
        Messenger.AddListener("event_unlock_content", OnUnlockContents);
        Messenger.AddListener("event_unlock_level", OnUnlockLevels);
        StartPreLoad();
    }

    protected override void OnDestroy()
    {
        Messenger.RemoveListener("event_unlock_content", OnUnlockContents);
        Messenger.RemoveListener("event_unlock_level", OnUnlockLevels);
        if (gamePageInstance == this)
        {
            gamePageInstance = null;
        }
        base.OnDestroy();
    }

    protected virtual void Init()
    {
    }

    protected virtual int GetLevelIndex()
    {
        return 0;
    }

    /// <summary>
    /// Called when the loading overlay that brought this page in is gone.
    /// </summary>
    protected virtual void OnLoadingRemoved()
    {
    }

    protected virtual void OnUnlockContents()
    {
    }

    protected virtual void OnUnlockLevels()
    {
    }

    /// <summary>
    /// Runs onUnlocked at once when the level is unlocked, else shows the scene lock, which runs it
    /// once the level is unlocked.
    /// </summary>
    public void ShowSceneLock(string levelId, Action onUnlocked)
    {
        if (UnlockManager.instance.GetMapSceneUnlockStatus(levelId))
        {
            onUnlocked();
            return;
        }
        Transform sceneLock = Instantiate(Resources.Load<Transform>("ScenLocked"));
        sceneLock.SetParent(GameObject.FindGameObjectWithTag("Canvas").transform, false);
        sceneLock.localScale = Vector3.one;
        ScenLockedController controller = sceneLock.GetComponent<ScenLockedController>();
        controller.unlockId = levelId;
        controller.removed = onUnlocked;
    }

    /// <summary>
    /// Records the level as done, which opens the next one on the map, and goes back to the map.
    /// </summary>
    public virtual void SetLevelComplete()
    {
        int next = currentLevelIndex + 1;
        UnlockManager.instance.SetMapLevel(next);
        if (UnlockManager.currentLv < next)
        {
            UnlockManager.currentLv = next;
            UnlockManager.instance.SaveCurrentlv();
        }
        Loading.Create("MapPage", 1f);
    }

    #region Particles
    public void PlayQuanpingsmallParticleAt(Vector3 pos, bool sound = false)
    {
        PlayParticleAt(quanpingsmallParticle, pos);
        if (sound)
        {
            AudioManager.Instance.PlaySoundEffect("UI/shiny");
        }
    }

    public void PlayQuanpingRandomBigParticleAt(Vector3 pos)
    {
        PlayParticleAt(RandomOf(quanpingBigParticles), pos);
    }

    public void PlayQuanpingRandomSmallParticleAt(Vector3 pos)
    {
        PlayParticleAt(RandomOf(quanpingSmallParticles), pos);
    }

    static ParticleSystem RandomOf(ParticleSystem[] particles)
    {
        return particles.Length == 0 ? null : particles[UnityEngine.Random.Range(0, particles.Length)];
    }

    static void PlayParticleAt(ParticleSystem particle, Vector3 pos)
    {
        if (particle == null)
        {
            return;
        }
        pos.z = particle.transform.position.z;
        particle.transform.position = pos;
        particle.Stop();
        particle.Play();
    }
    #endregion

    #region Praise
    /// <summary>
    /// A random praise voice, a moment after the deed.
    /// </summary>
    public void PlayRandomSound()
    {
        PlayPraise(0.5f);
    }

    public void PlayRandomSoundImmediately()
    {
        PlayPraise(0f);
    }

    void PlayPraise(float delay)
    {
        if (praiseSounds.Length > 0)
        {
            AudioManager.Instance.PlaySoundEffect(praiseSounds[UnityEngine.Random.Range(0, praiseSounds.Length)], 1f, delay);
        }
    }
    #endregion
}
