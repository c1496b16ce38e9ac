/*
 * A ScriptableObject asset that holds a list of AudioClipReference entries. AudioManager looks
 * entries up by position or by name. Lookups never return null: if nothing matches, they return a
 * new empty reference whose audioClip is null. Reset seeds the list with nine named entries for
 * the editor.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Core.Audio
{
    [CreateAssetMenu(menuName = "Audio/Audio Clip Group")]
    public class AudioClipGroup : ScriptableObject
    {
        /// <summary>
        /// These strings are the names GetClipFromName matches against the name field.
        /// </summary>
        public const string SFX_POPUP_APPEARS = "AUDIO_SFX_POPUP_APPEARS";
        public const string SFX_PRESSED_STAR = "AUDIO_SFX_PRESSED_STAR";
        public const string SFX_NOT_NOW = "AUDIO_SFX_NOT_NOW";
        public const string SFX_CONFIRM = "AUDIO_SFX_CONFIRM";
        public const string SFX_LEAVE_FEEDBACK = "AUDIO_SFX_LEAVE_FEEDBACK";

        public const string XP_CUSTOMIZE_ITEM_EQUIPPED = "AUDIO_XP_CUSTOMIZE_ITEM_EQUIPPED";
        public const string XP_AUDIO_BACK = "AUDIO_XP_AUDIO_BACK";
        public const string XP_REROLL = "AUDIO_XP_REROLL";
        public const string XP_EQUIP_PRESSED = "AUDIO_XP_EQUIP_PRESSED";


        public List<AudioClipReference> audioClips;


        /// <summary>
        /// A negative or out-of-range index falls back to entry 0. For example, with nine entries,
        /// i = 12 returns audioClips[0].
        /// </summary>
        public AudioClipReference GetClipAtIndex(int i)
        {
            // An empty list returns a blank reference, which AudioManager.PlayClipAtPoint ignores
            // because its audioClip is null.
            if (audioClips.Count <= 0)
                return new AudioClipReference();

            if (i >= audioClips.Count || i < 0)
            {
                i = 0;
            }

            return audioClips[i];
        }

        /// <summary>
        /// This is a linear search with exact string comparison. It returns the first entry whose
        /// name matches, so a duplicate name later in the list is never reached.
        /// </summary>
        public AudioClipReference GetClipFromName(string s)
        {
            for (int i = 0; i < audioClips.Count; i++)
            {
                if (audioClips[i].name == s)
                    return audioClips[i];
            }

            return new AudioClipReference();
        }

        /// <summary>
        /// Unity calls Reset in the editor when the asset is created or reset. The entries get
        /// names and isMain, but no AudioClip is assigned until one is set in the inspector.
        /// </summary>
        private void Reset()
        {
            audioClips = new List<AudioClipReference>();
            audioClips.Add(new AudioClipReference(SFX_POPUP_APPEARS, 0));
            audioClips.Add(new AudioClipReference(SFX_PRESSED_STAR, 1));
            audioClips.Add(new AudioClipReference(SFX_NOT_NOW, 2));
            audioClips.Add(new AudioClipReference(SFX_CONFIRM, 3));
            audioClips.Add(new AudioClipReference(SFX_LEAVE_FEEDBACK, 4));


            audioClips.Add(new AudioClipReference(XP_CUSTOMIZE_ITEM_EQUIPPED, 5));
            audioClips.Add(new AudioClipReference(XP_AUDIO_BACK, 6));
            audioClips.Add(new AudioClipReference(XP_REROLL, 7));
            audioClips.Add(new AudioClipReference(XP_EQUIP_PRESSED, 8));
        }
    }
}
