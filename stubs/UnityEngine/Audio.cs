// Stands in for Unity audio (AudioSource, AudioClip, UnityEngine.Audio.AudioMixer): no sound; what is played and set is kept.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        // Unity reads it from the clip's data; the blank clips here last 0 s.
        public float length { get; internal set; }
    }

    // A clip "plays" for its length in real time (a looping one until stopped), then isPlaying
    // turns false. Played clips go to EngineHost.Played.
    public sealed class AudioSource : Behaviour
    {
        [SerializeField] private AudioClip m_Clip;
        [SerializeField] private bool m_PlayOnAwake = true;
        [SerializeField] private bool m_Loop;
        [System.NonSerialized] private bool m_Playing;
        [System.NonSerialized] private float m_StartTime;

        public AudioClip clip { get { return m_Clip; } set { m_Clip = value; } }

        public bool playOnAwake { get { return m_PlayOnAwake; } set { m_PlayOnAwake = value; } }

        public bool loop { get { return m_Loop; } set { m_Loop = value; } }

        public bool isPlaying
        {
            get { return m_Playing && m_Clip != null && (m_Loop || Time.realtimeSinceStartup - m_StartTime < m_Clip.length); }
        }

        public void Play()
        {
            m_Playing = true;
            m_StartTime = Time.realtimeSinceStartup;
            if (m_Clip != null)
                EngineHost.Played.Add(m_Clip);
        }

        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            if (clip != null)
                EngineHost.Played.Add(clip);
        }

        // Play on awake: the clip starts when the source goes live (enabled, its object active in
        // a loaded scene).
        internal void Refresh(bool live)
        {
            if (live && !m_EnabledState && m_PlayOnAwake)
                Play();
            m_EnabledState = live;
        }

        public void Stop() { m_Playing = false; }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        private readonly Dictionary<string, float> m_Values = new Dictionary<string, float>();

        public bool SetFloat(string name, float value)
        {
            m_Values[name] = value;
            return true;
        }

        public bool GetFloat(string name, out float value)
        {
            return m_Values.TryGetValue(name, out value);
        }
    }
}
