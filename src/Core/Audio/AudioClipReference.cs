/*
 * A serializable entry that pairs an AudioClip with a name, a main flag, a volume and an ID. It is
 * the unit that AudioClipGroup stores and AudioManager plays.
 */
using UnityEngine;

namespace Core.Audio
{
    [System.Serializable]
    public class AudioClipReference
    {
        public AudioClip audioClip;

        public string name;

        public bool isMain;

        /// <summary>
        /// Defaults to full volume.
        /// </summary>
        public float volume = 1f;

        /// <summary>
        /// -1 is the default for entries that were never given an ID.
        /// </summary>
        public int id = -1;

        /// <summary>
        /// Used for "not found" results; audioClip stays null.
        /// </summary>
        public AudioClipReference() { }

        public AudioClipReference(string s, int i)
        {
            name = s;
            id = i;
            isMain = true;
        }
    }
}
