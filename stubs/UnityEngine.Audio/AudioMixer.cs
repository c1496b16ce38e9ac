// Stand-in for UnityEngine.Audio's mixer: host-made groups and snapshots; the mixer records its current snapshot.
using System.Collections.Generic;

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        private readonly List<AudioMixerGroup> m_groups = new List<AudioMixerGroup>();

        // Starts as the first snapshot added (Unity's start snapshot).
        public AudioMixerSnapshot currentSnapshot { get; internal set; }

        public AudioMixer(string name) { this.name = name; }

        // Host set-up: groups in the order FindMatchingGroups returns them (channel numbers), snapshots by name.
        public AudioMixerGroup AddGroup(string name)
        {
            AudioMixerGroup group = new AudioMixerGroup { name = name };
            m_groups.Add(group);
            return group;
        }

        public AudioMixerSnapshot AddSnapshot(string name)
        {
            AudioMixerSnapshot snapshot = new AudioMixerSnapshot { name = name, audioMixer = this };
            if (currentSnapshot == null)
                currentSnapshot = snapshot;
            return snapshot;
        }

        public AudioMixerGroup[] FindMatchingGroups(string subPath)
        {
            return m_groups.FindAll(g => g.name.StartsWith(subPath)).ToArray();
        }
    }

    public class AudioMixerGroup : Object
    {
    }

    public class AudioMixerSnapshot : Object
    {
        public AudioMixer audioMixer { get; internal set; }

        public void TransitionTo(float timeToReach)
        {
            audioMixer.currentSnapshot = this;
        }
    }
}
