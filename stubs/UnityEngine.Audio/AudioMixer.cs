// Stand-in for the Unity engine (UnityEngine.Audio): a mixer asset with named groups and
// snapshots; no sound. Its groups come from its data (Resources JSON: {"groups": [...]}).
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        public List<string> groups = new List<string>();
        private AudioMixerGroup[] m_groups;

        /// <summary>The groups whose name contains subPath; an empty path matches every group.</summary>
        public AudioMixerGroup[] FindMatchingGroups(string subPath)
        {
            m_groups ??= groups.Select(g => new AudioMixerGroup { name = g, audioMixer = this }).ToArray();
            return m_groups.Where(g => string.IsNullOrEmpty(subPath) || g.name.Contains(subPath)).ToArray();
        }
    }

    public class AudioMixerGroup : Object
    {
        public AudioMixer audioMixer { get; internal set; }
    }

    public class AudioMixerSnapshot : Object
    {
        /// <summary>The snapshot the mixer last moved to.</summary>
        public static AudioMixerSnapshot current { get; private set; }

        public void TransitionTo(float timeToReach) => current = this;
    }
}
