/*
 * Wraps one AudioSource that sends its sound to one mixer group. Init must run first, since it
 * creates the source. Play records an optional callback and an instigator object. Update fires the
 * callback once the clip stops, unless the channel is paused. The instigator decides who may later
 * change looping.
 */
using System;
using UnityEngine;
using UnityEngine.Audio;

namespace Core.Audio
{
    public class AudioChannel : MonoBehaviour
    {
        AudioSource m_source;
        AudioMixerGroup m_group;
        GameObject m_instigator;
        Action m_callback;
        bool m_paused;

        public void Init(AudioMixerGroup group)
        {
            m_group = group;
            m_source = gameObject.AddComponent<AudioSource>();
            m_source.playOnAwake = false;
            m_source.outputAudioMixerGroup = group;
        }

        public AudioMixerGroup GetAudioMixerGroup() { return m_group; }

        public AudioSource GetAudioSource() { return m_source; }

        public void SetVolume(float volume) { m_source.volume = volume; }

        /// <summary>
        /// Looping changes only when no instigator is given or when the caller is the one that
        /// started the current clip.
        /// </summary>
        public void SetLooping(bool looping, GameObject instigator = null)
        {
            if (instigator == null || instigator == m_instigator)
            {
                m_source.loop = looping;
            }
        }

        public void Play(AudioClipReference clipRef, ulong delay = 0, bool force = true, bool looping = false, Action callback = null, GameObject instigator = null)
        {
            // With force off, a channel that is still playing keeps its clip and the new request
            // is dropped.
            if (clipRef.audioClip == null || (!force && m_source.isPlaying))
            {
                return;
            }
            m_source.clip = clipRef.audioClip;
            m_source.loop = looping;
            m_instigator = instigator;
            m_callback = callback;
            m_paused = false;
            m_source.Play(delay);
        }

        public void PlayOneShot(AudioClipReference clipRef, float volume)
        {
            if (clipRef.audioClip != null)
            {
                // One-shots play over the current clip, with the caller's volume scaled by the
                // clip's own, so 0.5 times 0.8 plays at 0.4.
                m_source.PlayOneShot(clipRef.audioClip, volume * clipRef.volume);
            }
        }

        public void Stop()
        {
            m_callback = null;
            m_paused = false;
            m_source.Stop();
        }

        public void Pause(float time)
        {
            m_paused = true;
            m_source.Pause();
        }

        public void Unpause(float time)
        {
            m_paused = false;
            m_source.UnPause();
        }

        /// <summary>
        /// The callback is cleared before it is called, so a callback that starts a new Play with
        /// its own callback is not wiped.
        /// </summary>
        void Update()
        {
            if (m_callback != null && !m_paused && !m_source.isPlaying)
            {
                Action callback = m_callback;
                m_callback = null;
                callback();
            }
        }
    }
}
