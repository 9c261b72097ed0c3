// Stand-in for Unity's UnityEngine.AudioListener, AudioReverbZone and the audio filter components the scripts add: hold the values set on them; nothing is heard.
using System;

namespace UnityEngine
{
    public class AudioListener : Behaviour
    {
    }

    public class AudioReverbZone : Behaviour
    {
        public float minDistance { get; set; } = 10f;
        public float maxDistance { get; set; } = 15f;
    }

    public class AudioHighPassFilter : Behaviour
    {
        public float cutoffFrequency { get; set; } = 5000f;
    }

    public class AudioDistortionFilter : Behaviour
    {
        public float distortionLevel { get; set; } = 0.5f;
    }
}
