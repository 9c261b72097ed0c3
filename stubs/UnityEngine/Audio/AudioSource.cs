// Stand-in for Unity's UnityEngine.AudioSource and AudioClip: a source holds its clip and settings; Play marks it playing until Stop or, unless it loops, until its clip's length has passed (a blank placeholder lasts a second; a clip of length 0 ends at once); nothing is heard.
using System;
using UnityEngine.Audio;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        public AudioClip() { }

        // Seconds of sound; a blank placeholder lasts one (a clip of length 0 ends at once).
        public float length { get; set; } = 1f;
        public int samples { get; set; }
        public int frequency { get; set; } = 44100;
    }

    public class AudioSource : Behaviour
    {
        bool m_Playing;
        float m_Time;
        float m_StartedAt;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool mute { get; set; }
        public int priority { get; set; } = 128;
        public bool playOnAwake { get; set; } = true;
        public float spatialBlend { get; set; }
        public float panStereo { get; set; }
        public float minDistance { get; set; } = 1f;
        public float maxDistance { get; set; } = 500f;
        public float dopplerLevel { get; set; } = 1f;
        public float reverbZoneMix { get; set; } = 1f;
        public bool bypassEffects { get; set; }
        public bool bypassReverbZones { get; set; }
        public AudioMixerGroup outputAudioMixerGroup { get; set; }

        float Elapsed { get { return (Time.time - m_StartedAt) * Mathf.Abs(pitch); } }

        float ClipLength { get { return clip != null ? clip.length : 0f; } }

        public bool isPlaying
        {
            get
            {
                if (m_Playing && !loop && m_Time + Elapsed >= ClipLength)
                {
                    m_Playing = false;
                    m_Time = 0f;
                }
                return m_Playing;
            }
        }

        // Playback position in seconds: held while stopped, advancing with game time while playing.
        public float time
        {
            get
            {
                if (!isPlaying) return m_Time;
                float t = m_Time + Elapsed;
                return loop && ClipLength > 0f ? t % ClipLength : t;
            }
            set
            {
                m_Time = value;
                m_StartedAt = Time.time;
            }
        }

        // Playback position in samples of the clip.
        public int timeSamples
        {
            get { return clip != null ? (int)(time * clip.frequency) : 0; }
            set { time = clip != null && clip.frequency > 0 ? (float)value / clip.frequency : 0f; }
        }

        public void Play()
        {
            m_Playing = true;
            m_Time = 0f;
            m_StartedAt = Time.time;
        }

        public void PlayOneShot(AudioClip clip) { }
        public void PlayOneShot(AudioClip clip, float volumeScale) { }

        public void Stop()
        {
            m_Playing = false;
            m_Time = 0f;
        }

        // Stops playing but keeps the position reached.
        public void Pause()
        {
            if (!isPlaying) return;
            m_Time += Elapsed;
            m_Playing = false;
        }
    }
}
