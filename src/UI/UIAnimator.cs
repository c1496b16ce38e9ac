/*
 * Wraps an Animator to play a state by name and run a callback once when it completes. Update
 * polls the state while a callback is pending. StopAnimator cancels the callback and disables the
 * Animator.
 */
using System;
using UnityEngine;

namespace UI
{
    public class UIAnimator : MonoBehaviour
    {
        /// <summary>
        /// Layer 1 is used for additive-only playback; everything else plays on layer 0.
        /// </summary>
        const int ADDITIVE_LAYER = 1;

        Animator m_animator;
        string m_state;
        int m_layer;
        Action m_callback;

        public Animator GetAnimator()
        {
            if (m_animator == null)
            {
                m_animator = GetComponent<Animator>();
            }
            return m_animator;
        }

        public void PlayAnimation(string animName, Action callback = null, float normalizedTime = 0f, bool only_play_additive = false)
        {
            GetAnimator().enabled = true;
            m_state = animName;
            m_layer = only_play_additive ? ADDITIVE_LAYER : 0;
            m_callback = callback;
            // m_animator was set by the GetAnimator call above.
            m_animator.Play(animName, m_layer, normalizedTime);
        }

        public void StopAnimator()
        {
            // Clearing the callback also stops Update from polling.
            m_callback = null;
            GetAnimator().enabled = false;
        }

        void Update()
        {
            if (m_callback == null)
            {
                return;
            }
            AnimatorStateInfo info = m_animator.GetCurrentAnimatorStateInfo(m_layer);
            // Checking the name keeps the callback from firing on the previous state.
            // normalizedTime 1 means one full pass, so a looping state fires after its first loop.
            if (info.IsName(m_state) && info.normalizedTime >= 1f)
            {
                Action callback = m_callback;
                // Cleared before the call, so the callback can start another animation with its
                // own callback without losing it.
                m_callback = null;
                callback();
            }
        }
    }
}
