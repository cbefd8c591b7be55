/*
 * Plays a particle system only while this object's position along one chosen axis lies between two
 * marker transforms. Start reads the markers' coordinates once, and Update checks the position
 * every frame. CouldPlay can force the particles off.
 */
using UnityEngine;

public class SecondParticle : MonoBehaviour
{
    public enum Dir
    {
        Vertical,
        horizontal,
    }

    public Dir SecondDir;
    public Transform PosMin;
    public Transform PosMax;
    [SerializeField]
    private bool couldPlay = true;
    public bool CouldPlay
    {
        get { return couldPlay; }
        set { couldPlay = value; }
    }

    private float minValue;
    private float maxValue;
    private float curValue;
    private ParticleSystem particle;

    void Start()
    {
        particle = transform.GetComponent<ParticleSystem>();
        // Bounds are captured once, so later marker moves are ignored. PosMin must hold the
        // smaller value, or the particle never plays.
        switch (SecondDir)
        {
            case Dir.Vertical:
                minValue = PosMin.position.y;
                maxValue = PosMax.position.y;
                break;
            case Dir.horizontal:
                minValue = PosMin.position.x;
                maxValue = PosMax.position.x;
                break;
            default:
                break;
        }
    }

    // Update is called once per frame
    void Update()
    {
        CheckPos();
    }

    void CheckPos()
    {
        // When playing is disabled, the range check is skipped and any playing particles are
        // stopped.
        if (!couldPlay)
        {
            if (particle.isPlaying)
            {
                particle.Stop();
            }
            return;
        }
        switch (SecondDir)
        {
            case Dir.Vertical:
                curValue = transform.position.y;
                break;
            case Dir.horizontal:
                curValue = transform.position.x;
                break;
            default:
                break;
        }
        
        // Both bounds count as inside. Example: with min 0 and max 5, the particle plays at 5 and
        // stops at 5.1.
        if (curValue < minValue || curValue > maxValue) {
            ShowParticle(false);
        }
        else {
            ShowParticle(true);
        }
        
    }

    /// <summary>
    /// Play and Stop are called only when the state changes, so calling this every frame doesn't
    /// restart the emission.
    /// </summary>
    void ShowParticle(bool needShow=true) {
        if (needShow) {
            if (!particle.isPlaying) {
                particle.Play();
            }
        }
        else {
            if (particle.isPlaying) {
                particle.Stop();
            }
        }
        
    }
}
