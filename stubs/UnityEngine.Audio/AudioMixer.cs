// Stand-in for the Unity engine (UnityEngine.Audio): a mixer asset with named groups and
// snapshots; no sound. Its data (Resources JSON) names the groups, and for each snapshot the
// groups it lets be heard: {"groups": [...], "snapshots": [{"name": "All", "audible": [...]}]}.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        [Serializable]
        public class Snapshot
        {
            public string name;
            public List<string> audible = new List<string>();
        }

        public List<string> groups = new List<string>();
        public List<Snapshot> snapshots = new List<Snapshot>();
        private AudioMixerGroup[] m_groups;
        internal HashSet<string> m_audible;

        /// <summary>
        /// The groups whose name contains subPath; an empty path matches every group.
        /// </summary>
        public AudioMixerGroup[] FindMatchingGroups(string subPath)
        {
            m_groups ??= groups.Select(g => new AudioMixerGroup { name = g }).ToArray();
            return m_groups.Where(g => string.IsNullOrEmpty(subPath) || g.name.Contains(subPath)).ToArray();
        }

        public AudioMixerSnapshot FindSnapshot(string name) =>
            snapshots.Exists(s => s.name == name) ? new AudioMixerSnapshot { name = name, audioMixer = this } : null;

        /// <summary>
        /// An exposed parameter "&lt;group&gt;Volume": 0 dB while the group is heard, -80 dB when muted.
        /// </summary>
        public bool GetFloat(string name, out float value)
        {
            string group = name.EndsWith("Volume") ? name.Substring(0, name.Length - 6) : null;
            value = 0f;
            if (group == null || !groups.Contains(group)) return false;
            value = m_audible == null || m_audible.Contains(group) ? 0f : -80f;
            return true;
        }
    }

    public class AudioMixerGroup : Object { }

    public class AudioMixerSnapshot : Object
    {
        public AudioMixer audioMixer { get; internal set; }

        public void TransitionTo(float timeToReach) => audioMixer.m_audible = new HashSet<string>(audioMixer.snapshots.Find(s => s.name == name).audible);
    }
}
