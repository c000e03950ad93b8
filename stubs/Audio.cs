// Stand-in for the Unity engine (stubs/): audio clips and sources; nothing is drawn or heard, only the playing state is kept.
namespace UnityEngine
{
    public class AudioClip : Object
    {
        private readonly float m_Length;

        // Placeholder clip of the given length in seconds.
        public AudioClip(string name, float length)
        {
            this.name = name;
            m_Length = length;
        }

        public float length { get { return m_Length; } }
    }

    // A non-looping clip stops by itself after clip.length / |pitch| seconds of unscaled time.
    public class AudioSource : Behaviour
    {
        // Playback state is not copied by Instantiate.
        [System.NonSerialized] private bool m_IsPlaying;
        [System.NonSerialized] private float m_Time;
        private float m_Volume = 1f;

        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public float pitch { get; set; } = 1f;
        // As in Unity, a source with a clip starts playing whenever its object becomes active.
        public bool playOnAwake { get; set; } = true;

        public float volume
        {
            get { return m_Volume; }
            set { m_Volume = Mathf.Clamp(value, 0f, 1f); }
        }

        public bool isPlaying { get { return m_IsPlaying; } }

        // Starts the clip from the beginning; without a clip nothing plays.
        public void Play()
        {
            m_Time = 0f;
            m_IsPlaying = clip != null;
        }

        public void Stop()
        {
            m_IsPlaying = false;
            m_Time = 0f;
        }

        internal override void EngineFrame()
        {
            if (!m_IsPlaying)
            {
                return;
            }
            if (clip == null)
            {
                m_IsPlaying = false;
                return;
            }
            m_Time += Time.unscaledDeltaTime * Mathf.Abs(pitch);
            if (m_Time < clip.length)
            {
                return;
            }
            if (loop)
            {
                // A looping source wraps around and keeps playing.
                m_Time = clip.length > 0f ? m_Time % clip.length : 0f;
            }
            else
            {
                m_IsPlaying = false;
                m_Time = 0f;
            }
        }
    }
}
