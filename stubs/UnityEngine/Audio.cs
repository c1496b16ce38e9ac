// Stand-in for UnityEngine's AudioClip and AudioSource: nothing sounds; plays are timed by clip length and recorded.
using System;
using System.Collections.Generic;
using UnityEngine.Audio;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, length = (float)lengthSamples / frequency };
        }
    }

    public class AudioSource : Behaviour
    {
        // Every clip name played by any source (Play, PlayOneShot, PlayClipAtPoint), in order; the host reads and clears it.
        public static readonly List<string> Log = new List<string>();

        public AudioClip clip;
        public float volume = 1f;
        public bool loop;
        public bool playOnAwake = true;
        public AudioMixerGroup outputAudioMixerGroup;

        [NonSerialized] private bool m_on, m_playing;
        [NonSerialized] private float m_start, m_pausedTime = -1f, m_oneShotEnd = -1f;

        public string lastPlayed { get; private set; }

        private static float Now { get { return Time.unscaledTime; } }

        public bool isPlaying
        {
            get { return (m_playing && clip != null && (loop || Now - m_start < clip.length)) || Now < m_oneShotEnd; }
        }

        public float time
        {
            get
            {
                if (m_pausedTime >= 0f)
                    return m_pausedTime;
                if (!isPlaying || clip == null || Now < m_start)
                    return 0f;
                return loop && clip.length > 0f ? (Now - m_start) % clip.length : Now - m_start;
            }
        }

        // Enabling plays a playOnAwake source, disabling stops it (checked on the engine's lifecycle passes).
        internal override void Refresh()
        {
            if (gameObject.m_asset || Engine.s_building > 0 || Engine.s_defer > 0 || m_on == isActiveAndEnabled)
                return;
            m_on = !m_on;
            if (!m_on)
                Stop();
            else if (playOnAwake)
                Play();
        }

        public void Play() { PlayDelayed(0f); }

        public void Play(ulong delay) { PlayDelayed(delay / 44100f); }

        public void PlayDelayed(float delay)
        {
            // A disabled source or a missing clip returns silently here, whereas Unity logs a
            // warning when asked to play a disabled source.
            if (clip == null || !isActiveAndEnabled)
                return;
            m_playing = true;
            m_pausedTime = -1f;
            m_start = Now + delay;
            Record(clip);
        }

        public void PlayOneShot(AudioClip clip, float volumeScale = 1f)
        {
            if (clip == null || !isActiveAndEnabled)
                return;
            m_oneShotEnd = Mathf.Max(m_oneShotEnd, Now + clip.length);
            Record(clip);
        }

        public void Stop()
        {
            m_playing = false;
            m_pausedTime = -1f;
            m_oneShotEnd = -1f;
        }

        public void Pause()
        {
            if (!m_playing)
                return;
            m_pausedTime = time;
            m_playing = false;
        }

        public void UnPause()
        {
            if (m_pausedTime < 0f)
                return;
            m_start = Now - m_pausedTime;
            m_pausedTime = -1f;
            m_playing = true;
        }

        /// <summary>
        /// No object is created here and nothing plays: only the clip name is added to Log. Unity
        /// spawns a temporary object to play the clip.
        /// </summary>
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume = 1f)
        {
            if (clip != null)
                Log.Add(clip.name);
        }

        private void Record(AudioClip played)
        {
            lastPlayed = played.name;
            Log.Add(played.name);
        }
    }
}
