/*
 * Tutorial panel for play without a network: Init stores where it was opened from, and Continue
 * plays a sound and removes the panel.
 */
using Core.Audio;
using Core.Utils;
using UnityEngine;
using UnityEngine.UI;

public class NoNetworkFTUE : MonoBehaviour
{
    [SerializeField]
    private Text m_text;

    private int m_openedFrom;

    public void Init(int openedFrom)
    {
        m_openedFrom = openedFrom; 
    }

    public void OnContinuePressed()
    {
        MonoSingleton<AudioManager>.Instance.PlayOneShot(AudioClips.MENU_SELECT, AudioChannels.CHANNEL_SFX);
        FTUEManager.Instance.RemoveNoNetworkFTUE();

        if(m_openedFrom == 1)
        {
            CanResurrectionUI.Instance().m_IsStart = true;
            // Resetting to -1 means a repeat press cannot set the start flag again.
            m_openedFrom = -1;
        }
    }
}
