// Stand-in for Unity's UnityEngine.Audio AudioMixer and AudioMixerGroup: a mixer holds its exposed parameters and its groups; a blank placeholder mixer has each group that is asked of it.
using System;
using System.Collections.Generic;

namespace UnityEngine.Audio
{
    public class AudioMixerGroup : Object
    {
        public AudioMixerGroup() { }
    }

    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> m_Params = new Dictionary<string, float>();
        readonly List<AudioMixerGroup> m_Groups = new List<AudioMixerGroup>();

        public AudioMixer() { }

        public bool SetFloat(string name, float value)
        {
            m_Params[name] = value;
            return true;
        }

        public bool GetFloat(string name, out float value)
        {
            return m_Params.TryGetValue(name, out value);
        }

        // Groups of that name; the placeholder makes the named group when it has none yet.
        public AudioMixerGroup[] FindMatchingGroups(string subPath)
        {
            List<AudioMixerGroup> found = new List<AudioMixerGroup>();
            foreach (AudioMixerGroup g in m_Groups)
                if (string.Equals(g.name, subPath, StringComparison.OrdinalIgnoreCase)) found.Add(g);
            if (found.Count == 0)
            {
                AudioMixerGroup g = new AudioMixerGroup();
                g.name = subPath;
                m_Groups.Add(g);
                found.Add(g);
            }
            return found.ToArray();
        }
    }
}
