/*
 * Runs the closing scene. On start it recolours each slot under WallArm's "slots" child from saved
 * PlayerPrefs values. FinishPageManager calls ShowStory once preload is done, and ShowStory starts
 * the Level6 story after a short delay. While the story plays, named animations from it trigger
 * particles, a music switch and a mask flash. When the story ends, the arm is destroyed and the
 * summary panel is shown; finishing or skipping that panel calls OnGameDone, which hands
 * completion to FinishPageManager.
 */
using Bone2D;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class FinishGameViewController : BaseView
{
    [Space]
    public Level6.LevelStartStory story;
    public SummaryDisplayUI1 nextSummary;
    public Transform WallArm;
    public Image Mask;
    public ParticleSystem missParticle;


    void Start()
    {
        InitPaint();

    }

    void InitPaint()
    {
        // Every child of the "slots" transform needs a Slot component. The slot's name plus a
        // channel index 0–3 forms the PlayerPrefs key, so a slot named X reads the keys X0, X1, X2
        // and X3 for r, g, b and a.
        foreach (Transform bone in WallArm.Find("slots"))
        {
            Slot slot = bone.GetComponent<Slot>();
            float[] rgba = new float[4];
            for (int i = 0; i < 4; i++)
            {
                // A channel with no saved key reads 255.
                rgba[i] = PlayerPrefs.GetFloat(slot.name + i, 255);
            }

            slot.color = new Color(rgba[0], rgba[1], rgba[2], rgba[3]);
        }
    }

    void Update()
    {
        // Keyboard shortcuts: A ends the level at once and Q starts the story directly, skipping
        // the normal preload flow.
        if (Input.GetKeyDown(KeyCode.A))
        {
            OnGameDone();

        }
        
        if (Input.GetKeyDown(KeyCode.Q))
        {
            story.StartStory();
        }

       
    }

    public void ShowStory(System.Action callBack)
    {
        StartCoroutine(DelayCallBack(0.1f, () =>
        {
            story.StartStory();
            story.OnStoryEnd += () =>
            {
                // The wall arm is removed before the summary appears, so the slots InitPaint
                // coloured are gone after the story.
                Destroy(WallArm.gameObject);
                ShowNextSummary();
            };
            story.OnPlayAnimationCallBack += (role, animation) =>
            {
                // Animation "77" starts missParticle 0.7 s after the animation begins, and "79"
                // stops it.
                if (animation.Equals("77"))
                {
                    StartCoroutine(DelayCallBack(0.7f, () =>
                    {
                        missParticle.Play();
                    }));
                }
                if (animation.Equals("79"))
                {
                    missParticle.Stop();
                }
                if (animation.Equals("viki1"))
                {
                    // On "viki1" the background music crossfades, and the mask flashes: its alpha
                    // goes to 1 in 0.25 s, back to 0 in 0.5 s, and then the mask object is hidden
                    // again.
                    PlayBgMusicGently("BGM/LV1_game");
                    Mask.gameObject.SetActive(true);
                    Mask.DOFade(1, 0.25f).OnComplete(() =>
                    {
                        Mask.DOFade(0, 0.5f).OnComplete(() =>
                        {
                            Mask.gameObject.SetActive(false);
                        });
                    });
                }
            };

        }));
    }


    /// <summary>
    /// Fades the AudioManager's AudioSource from its current volume to 0 over 1 s, switches tracks
    /// while silent, then fades up to 1 over 1 s. The explicit assignments in each OnComplete pin
    /// the volume at exactly 0 and exactly 1.
    /// </summary>
    protected void PlayBgMusicGently(string musicPath, bool isContinue = true)
    {
        AudioSource audioSource = AudioManager.Instance.GetComponent<AudioSource>();
        DOTween.To(() => { return audioSource.volume; },
                x => { audioSource.volume = x; }, 0f, 1f)
            .OnComplete(() =>
            {
                audioSource.volume = 0;
                AudioManager.Instance.PlayBgMusic(musicPath, isContinue);
                DOTween.To(() => { return audioSource.volume; },
                   x => { audioSource.volume = x; }, 1f, 1f)
                    .OnComplete(() =>
                    {
                        audioSource.volume = 1;
                    });
            });

    }

    void ShowNextSummary()
    {
        // Finishing and skipping the summary both end the level the same way.
        nextSummary.OnFinished += () =>
        {
           
            OnGameDone();
        };

        nextSummary.OnSkiped += () =>
        {
            OnGameDone();
        };

        nextSummary.gameObject.SetActive(true);
        nextSummary.Show();
    }

    protected override void PreLoadComplete()
    {
        base.PreLoadComplete();
    }


    public void OnGameDone()
    {
        // Completion goes through the Level6 page manager singleton, which saves progress and
        // loads the map.
        Level6.FinishPageManager.Instance.SetLevelComplete();
    }
}
