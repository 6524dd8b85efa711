// Stand-in for Unity's AudioSource and AudioClip (see README): nothing is heard, but a source is
// playing for its clip's length in (scaled) game time.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        private int m_Samples;
        private int m_Frequency;

        public float length => m_Frequency > 0 ? (float)m_Samples / m_Frequency : 0f;

        /// <summary>
        /// Only the sample count and frequency are kept, to give length (44100 samples at 22050 Hz
        /// give 2 s); channels and stream are ignored and the clip holds no sample data.
        /// </summary>
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            AudioClip clip = new AudioClip();
            clip.name = name;
            clip.m_Samples = lengthSamples;
            clip.m_Frequency = frequency;
            return clip;
        }
    }

    public sealed class AudioSource : Behaviour
    {
        [SerializeField] private AudioClip m_Clip;
        [SerializeField] private float m_Volume = 1f;
        [SerializeField] private bool m_Mute;
        [SerializeField] private bool m_Loop;

        private bool m_Playing;
        private bool m_Paused;
        private float m_Time;
        private readonly List<float> m_OneShots = new List<float>();

        /// <summary>Setting another clip stops the one playing.</summary>
        public AudioClip clip
        {
            get { return m_Clip; }
            set
            {
                if (m_Clip == value)
                    return;
                m_Clip = value;
                m_Playing = false;
                m_Time = 0f;
            }
        }

        public float volume
        {
            get { return m_Volume; }
            set { m_Volume = Mathf.Clamp01(value); }
        }

        public bool mute
        {
            get { return m_Mute; }
            set { m_Mute = value; }
        }

        public bool loop
        {
            get { return m_Loop; }
            set { m_Loop = value; }
        }

        /// <summary>True while the clip or a one-shot plays; false while paused.</summary>
        public bool isPlaying => !m_Paused && (m_Playing || m_OneShots.Count > 0);

        /// <summary>The play position of the clip; set before Play, it is where Play starts.</summary>
        public float time
        {
            get { return m_Time; }
            set { m_Time = m_Clip ? Mathf.Clamp(value, 0f, m_Clip.length) : 0f; }
        }

        /// <summary>Plays the clip (from the start again if it is playing).</summary>
        public void Play()
        {
            if (!isActiveAndEnabled)
            {
                Debug.LogWarning("Can not play a disabled audio source");
                return;
            }
            if (!m_Clip)
                return;
            if (m_Playing)
                m_Time = 0f;
            m_Playing = true;
            m_Paused = false;
        }

        /// <summary>
        /// volumeScale must be passed and is ignored, whereas Unity defaults it to 1; a one-shot
        /// only counts down its clip's length to keep isPlaying true.
        /// </summary>
        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            if (!isActiveAndEnabled)
            {
                Debug.LogWarning("Can not play a disabled audio source");
                return;
            }
            if (clip)
                m_OneShots.Add(clip.length);
        }

        /// <summary>Stops the clip and the one-shots.</summary>
        public void Stop()
        {
            m_Playing = false;
            m_Paused = false;
            m_Time = 0f;
            m_OneShots.Clear();
        }

        public void Pause()
        {
            m_Paused = true;
        }

        public void UnPause()
        {
            m_Paused = false;
        }

        internal override void OnEngineDisable()
        {
            Stop();
        }

        internal override void EngineTick()
        {
            if (m_Paused)
                return;
            // Unity plays audio regardless of Time.timeScale, but here the clip and the one-shots
            // advance by scaled frame time, so a time scale of 0 freezes them.
            float dt = Time.deltaTime;
            for (int i = m_OneShots.Count - 1; i >= 0; i--)
            {
                m_OneShots[i] -= dt;
                if (m_OneShots[i] <= 1e-5f)
                    m_OneShots.RemoveAt(i);
            }
            if (!m_Playing)
                return;
            m_Time += dt;
            float length = m_Clip ? m_Clip.length : 0f;
            if (m_Time >= length - 1e-5f)
            {
                if (m_Loop && length > 0f)
                {
                    m_Time -= length;
                }
                else
                {
                    m_Playing = false;
                    m_Time = 0f;
                }
            }
        }
    }
}
