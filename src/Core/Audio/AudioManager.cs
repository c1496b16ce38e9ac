/*
 * A singleton that builds one AudioChannel child per mixer group in Start. It routes Play and
 * PlayOneShot calls by channel index and switches mixer snapshots based on three on/off flags. The
 * flags are stored as JSON in a file under persistentDataPath. Start builds the channels before
 * reading the settings, so any call made earlier finds an empty channel list. Such calls fall back
 * to the one-shot rotation or to PlayClipAtPoint.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Core.Utils;
using UnityEngine;
using UnityEngine.Audio;


namespace Core.Audio
{
    public class AudioManager : MonoSingleton<AudioManager>
    {
        public const string PREFAB_NAME = "Prefabs/AudioManager";

        /// <summary>
        /// Any index outside 0 to m_channels.Count - 1, including -1, takes the fallback path in
        /// Play and PlayOneShot.
        /// </summary>
        public const int CHANNEL_ONESHOT = -1;
        public const int CHANNEL_MASTER = 0;
        public const int CHANNEL_MUSIC = 1;
        public const int CHANNEL_SFX = 2;


        private const string SAVE_FILE = "audio_settings.txt";

        private const string SFX_KEY = "sfx_key";
        private const string MUSIC_KEY = "music_key";
        private const string AUDIO_KEY = "audio_key";

        [SerializeField]
        private AudioClipGroup m_audioClips;

        [SerializeField]
        private AudioMixer m_audioMixer;

        [SerializeField]
        private AudioMixerSnapshot m_allSnapshot;
        [SerializeField]
        private AudioMixerSnapshot m_noneSnapshot;
        [SerializeField]
        private AudioMixerSnapshot m_musicSnapshot;
        [SerializeField]
        private AudioMixerSnapshot m_sfxSnapshot;

        [SerializeField]
        private AudioMixerGroup[] m_oneShotGroups;

        /// <summary>
        /// A channel number is the position of its mixer group in the array FindMatchingGroups
        /// returns.
        /// </summary>
        private List<AudioChannel> m_channels = new List<AudioChannel>();

        //The mixer groups come from m_oneShotGroups. 
        private List<AudioChannel> m_oneShotChannels = new List<AudioChannel>();

        private float m_musicPausePosition;

        /// <summary>
        /// The next one-shot channel to use. It wraps to 0 after the last one.
        /// </summary>
        private int m_oneShotIndex;


        /// <summary>
        /// The flags start true and are replaced by the saved values in Start, if the file has
        /// them.
        /// </summary>
        private bool m_sfxEnabled = true;
        private bool m_musicEnabled = true;
        private bool m_audioEnabled = true;

        public bool AudioEnabled { get { return m_audioEnabled; } }
        public bool MusicEnabled { get { return m_musicEnabled; } }
        public bool SFXEnabled { get { return m_sfxEnabled; } }



        #region Init

        /// <summary>
        /// Loads the Resources prefab only when no AudioManager exists in the scene. If the prefab
        /// is missing, nothing is created.
        /// </summary>
        public static void Instantiate()
        {
            AudioManager instance = FindObjectOfType(typeof(AudioManager)) as AudioManager;

            if (instance == null)
            {
                GameObject obj = Resources.Load(PREFAB_NAME) as GameObject;
                if (obj != null)
                {
                    GameObject.Instantiate(obj);
                }
            }


        }

        /// <summary>
        /// Without save, only the snapshot changes, and the file keeps its old value until a later
        /// write.
        /// </summary>
        public void SetAudioEnable(bool enable, bool save = false, bool sendAnalytic = true)
        {
            m_audioEnabled = enable;
            UpdateChannels();
            if (save)
                WriteAudioSettingsToFile();
        }

        public void SetSFXEnable(bool enable, bool save = false)
        {
            m_sfxEnabled = enable;
            UpdateChannels();
            if (save)
                WriteAudioSettingsToFile();
        }

        public void SetMusicEnable(bool enable, bool save = false)
        {
            m_musicEnabled = enable;
            UpdateChannels();
            if (save)
                WriteAudioSettingsToFile();
        }

        /// <summary>
        /// The master flag overrides the other two. For example: audio on, music off, SFX on
        /// selects m_sfxSnapshot, while audio off selects none whatever the others are.
        /// TransitionTo(0f) switches immediately.
        /// </summary>
        public void UpdateChannels()
        {

            if (m_audioEnabled)
            {
                if (m_musicEnabled && m_sfxEnabled)
                {
                    m_allSnapshot.TransitionTo(0f);
                }
                else if (m_musicEnabled && !m_sfxEnabled)
                {
                    m_musicSnapshot.TransitionTo(0f);
                }
                else if (!m_musicEnabled && m_sfxEnabled)
                {
                    m_sfxSnapshot.TransitionTo(0f);
                }
                else
                {
                    m_noneSnapshot.TransitionTo(0f);
                }
            }
            else
            {
                m_noneSnapshot.TransitionTo(0f);
            }
        }

        /// <summary>
        /// The flags are left untouched, so the next UpdateChannels or Set...Enable call brings
        /// back the saved state.
        /// </summary>
        public void MuteForAds()
        {
            m_noneSnapshot.TransitionTo(0f);
        }

        protected override void Start()
        {
            base.Start();

            // Channels must exist before the settings are read.
            PopulateChannels();
            ReadAudioSettingsFromFile();
        }

        protected override void Init( )
        {

        }

        /// <summary>
        /// FindMatchingGroups(string.Empty) returns every group in the mixer. Each group gets a
        /// child GameObject named like "SFX Channel (2)", and its index i becomes its channel
        /// number.
        /// </summary>
        private void PopulateChannels()
        {
            m_channels = new List<AudioChannel>();

            AudioMixerGroup[] audioMixGroups = m_audioMixer.FindMatchingGroups(string.Empty);
            for (int i = 0; i < audioMixGroups.Length; i++)
            {
                string channelName = string.Format("{0} Channel ({1})", audioMixGroups[i].name, i);
                GameObject go = new GameObject(channelName);

                AudioChannel channel = go.AddComponent<AudioChannel>();
                channel.transform.SetParent(transform);

                channel.Init(audioMixGroups[i]);

                m_channels.Add(channel);
            }

            CreateOneShotChannels();
        }

        /// <summary>
        /// Groups are matched by name. If m_oneShotGroups is empty, the list stays as it was, and
        /// PlayOneShot with an out-of-range channel uses PlayClipAtPoint. If names repeat, the same
        /// channel is added more than once.
        /// </summary>
        private void CreateOneShotChannels()
        {
            if (m_oneShotGroups.Length > 0)
            {
                m_oneShotChannels = new List<AudioChannel>();

                for (int i = 0; i < m_channels.Count; i++)
                {
                    for (int j = 0; j < m_oneShotGroups.Length; j++)
                    {
                        if (m_oneShotGroups[j].name == m_channels[i].GetAudioMixerGroup().name)
                        {
                            m_oneShotChannels.Add(m_channels[i]);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Like GetAudioSourceForChannel, GetChannel and the pause methods, this indexes m_channels
        /// without a range check. An invalid channel throws ArgumentOutOfRangeException.
        /// </summary>
        public void SetLooping(int channel, bool looping, GameObject instigator = null)
        {
            m_channels[channel].SetLooping(looping, instigator);
        }

        #endregion


        #region Play & Stop
        /// <summary>
        /// An unknown name resolves to a blank reference and is passed on unchanged.
        /// </summary>
        public void Play(string clipName, int channel = CHANNEL_MASTER, ulong delay = 0,
            bool force = true, bool looping = false, System.Action callback = null, GameObject instigator = null)
        {
            Play(m_audioClips.GetClipFromName(clipName), channel, delay, force, looping, callback, instigator);
        }

        public void Play(AudioClipReference clipRef, int channel = CHANNEL_MASTER,
            ulong delay = 0, bool force = true,
            bool looping = false,
            System.Action callback = null, GameObject instigator = null)
        {
            if (channel >= 0 && channel < m_channels.Count)
            {
                m_channels[channel].Play(clipRef, delay, force, looping, callback, instigator);

            }
            else
            {
                PlayClipAtPoint(clipRef, transform.position);
            }

        }

        public AudioSource GetAudioSourceForChannel(int channel)
        {
            return m_channels[channel].GetAudioSource();
        }

        /// <summary>
        /// Invalid channel numbers are ignored here, unlike the directly indexing methods.
        /// </summary>
        public void Stop(int channel = CHANNEL_MASTER)
        {
            if (m_channels != null && channel >= 0 && channel < m_channels.Count)
            {
                m_channels[channel].Stop();
            }

        }

        #endregion

        #region PlayOneShot

        /// <summary>
        /// Does nothing when no clip group is assigned.
        /// </summary>
        public void PlayOneShot(string clipName, int channel, float volume = 1f)
        {
            if (m_audioClips != null)
                PlayOneShot(m_audioClips.GetClipFromName(clipName), channel, volume);
        }

        /// <summary>
        /// Routing order: a valid channel index plays on that channel. Otherwise, if one-shot
        /// channels exist, the next one in rotation is used. Otherwise the clip plays through
        /// PlayClipAtPoint.
        /// </summary>
        public void PlayOneShot(AudioClipReference clip, int channel = CHANNEL_MASTER, float volume = 1f)
        {
            if (channel >= 0 && channel < m_channels.Count)
            {
                m_channels[channel].PlayOneShot(clip, volume);
            }
            else if (m_oneShotChannels != null && m_oneShotChannels.Count > 0)
            {
                PlayOneShotChannel(clip, volume);
            }
            else
            {
                PlayClipAtPoint(clip, transform.position);
            }
        }

        /// <summary>
        /// Round robin: with three one-shot channels, calls use indices 0, 1, 2, 0, and so on. The
        /// volume is set on the channel itself before Play.
        /// </summary>
        private void PlayOneShotChannel(AudioClipReference clip, float volume)
        {
            AudioChannel channel = m_oneShotChannels[m_oneShotIndex];
            channel.SetVolume(volume);
            channel.Play(clip);

            m_oneShotIndex++;
            if (m_oneShotIndex >= m_oneShotChannels.Count)
            {
                m_oneShotIndex = 0;
            }
        }

        #endregion

        public void PlayClipAtPoint(AudioClipReference clip, Vector3 position = new Vector3())
        {
            // Blank references from failed lookups end here without playing anything.
            if (clip.audioClip == null)
                return;

            AudioSource.PlayClipAtPoint(clip.audioClip, position, clip.volume);
        }

        public AudioChannel GetChannel(int channel = CHANNEL_MASTER)
        {
            return m_channels[channel];
        }

        public AudioClipGroup GetAudioClips() { return m_audioClips; }

        public AudioClipReference GetClipAtIndex(int i)
        {
            return m_audioClips.GetClipAtIndex(i);
        }


        public AudioMixer GetAudioMixer() { return m_audioMixer; }


        #region READ/WRITE

        /// <summary>
        /// If the file is missing, unreadable or lacks one of the three keys, the current flags (true
        /// unless already changed) are written out. Otherwise the music, SFX and audio keys are read
        /// and cast to bool.
        /// </summary>
        private void ReadAudioSettingsFromFile()
        {
            string fileName = System.IO.Path.Combine(Application.persistentDataPath, SAVE_FILE);
            if (System.IO.File.Exists(fileName))
            {
                string fileText = System.IO.File.ReadAllText(fileName);

                Hashtable hash = JSON.JsonDecode(fileText) as Hashtable;

                if (hash != null && hash.ContainsKey(MUSIC_KEY) && hash.ContainsKey(SFX_KEY) && hash.ContainsKey(AUDIO_KEY))
                {
                    m_musicEnabled = (bool)hash[MUSIC_KEY];
                    m_sfxEnabled = (bool)hash[SFX_KEY];
                    m_audioEnabled = (bool)hash[AUDIO_KEY];

                    UpdateChannels();
                }
                else
                {
                    WriteAudioSettingsToFile();
                }
            }
            else
            {
                WriteAudioSettingsToFile();
            }
        }

        /// <summary>
        /// The existing file is deleted before AppendText, so the new JSON replaces the old content
        /// instead of being appended to it.
        /// </summary>
        private void WriteAudioSettingsToFile()
        {
            string fileName = System.IO.Path.Combine(Application.persistentDataPath, SAVE_FILE);

            Hashtable hash = new Hashtable();
            hash.Add(MUSIC_KEY, m_musicEnabled);
            hash.Add(SFX_KEY, m_sfxEnabled);
            hash.Add(AUDIO_KEY, m_audioEnabled);

            string json = JSON.JsonEncode(hash);

            if (System.IO.File.Exists(fileName))
            {
                System.IO.File.Delete(fileName);
            }

            System.IO.StreamWriter sr = System.IO.File.AppendText(fileName);
            sr.Write(json);
            sr.Close();
        }

        #endregion

        #region Pause/Unpause
        public void PauseChannel(int channel = CHANNEL_MASTER, float time = 0)
        {
            m_channels[channel].Pause(time);
        }
        public void UnpauseChannel(int channel = CHANNEL_MASTER, float time = 0)
        {
            m_channels[channel].Unpause(time);
        }

        #endregion
    }
}
