// Stand-in for the Unity engine (not here): audio. No sound is heard; a source plays for its clip's
// length on the simulated clock.
namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length { get; private set; }
        public int frequency { get; private set; } = 44100;
        public int channels { get; private set; } = 1;
        /// <summary>A clip of the given length in seconds, as an imported sound file would be.</summary>
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, length = (float)lengthSamples / frequency, channels = channels, frequency = frequency };
    }

    public static class AudioListener
    {
        public static float volume { get; set; } = 1;
        public static bool pause { get; set; }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1;
        public float pitch { get; set; } = 1;
        public bool loop { get; set; }
        bool m_Playing;
        float m_Start;
        float m_PausedAt = -1;

        public bool isPlaying => m_Playing && clip != null && (loop || Time.unscaledTime - m_Start < clip.length / System.Math.Abs(pitch));
        public float time
        {
            get => clip == null || !m_Playing ? 0 : (Time.unscaledTime - m_Start) % System.Math.Max(clip.length, 1e-5f);
            set => m_Start = Time.unscaledTime - value;
        }
        public void Play() { m_Playing = true; m_Start = Time.unscaledTime; m_PausedAt = -1; }
        public void PlayDelayed(float delay) { m_Playing = true; m_Start = Time.unscaledTime + delay; }
        public void Stop() { m_Playing = false; m_PausedAt = -1; }
        public void Pause() { if (m_Playing) { m_PausedAt = Time.unscaledTime - m_Start; m_Playing = false; } }
    }
}
