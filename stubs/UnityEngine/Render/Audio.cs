// Stand-in for UnityEngine.AudioSource and AudioClip: no sound is made. A source keeps its settings and plays
// its clip for the clip's length in real time (looping clips until stopped), so isPlaying reads as in Unity.
namespace UnityEngine
{
    public class AudioClip : Object
    {
        // A blank placeholder clip lasts one second.
        public float length { get; internal set; } = 1f;
    }

    public class AudioSource : Behaviour
    {
        bool m_Playing, m_Paused;
        float m_Start, m_PausedAt;

        public AudioClip clip { get; set; }
        public bool playOnAwake { get; set; } = true;
        public float volume { get; set; } = 1f;
        public bool mute { get; set; }
        public bool loop { get; set; }

        static float Now { get { return Time.realtimeSinceStartup; } }

        public bool isPlaying
        {
            get { return m_Playing && !m_Paused && clip != null && (loop || Now - m_Start < clip.length); }
        }

        public void Play()
        {
            m_Playing = clip != null;
            m_Paused = false;
            m_Start = Now;
        }

        public void Stop() { m_Playing = m_Paused = false; }

        public void Pause()
        {
            if (!isPlaying) return;
            m_Paused = true;
            m_PausedAt = Now;
        }

        public void UnPause()
        {
            if (!m_Paused) return;
            m_Paused = false;
            m_Start += Now - m_PausedAt;
        }
    }
}
