/*
 * Challenge tutorial popup. Init chooses the localised text from the current level, and Continue
 * plays a sound, removes the tutorial and saves that it was viewed.
 */
using Core.Audio;
using Core.Localisation;
using Core.Utils;
using UnityEngine;
using UnityEngine.UI;

public class ChallengeFTUE : MonoBehaviour
{
    [SerializeField]
    private Text m_text;

    public void Init()
    {
        // Only level index 0 gets the first text; every other index gets the second.
        if (MonoSingleton<LevelManager>.Instance.GetCurrentLevel() == 0)
            m_text.text = TextManager.Get("FTUEChallenge.TextLevel1");
        else
            m_text.text = TextManager.Get("FTUEChallenge.TextLevel2");
    }

    public void OnContinuePressed()
    {
        MonoSingleton<AudioManager>.Instance.PlayOneShot(AudioClips.MENU_SELECT, AudioChannels.CHANNEL_SFX);
        MonoSingleton<FTUEManager>.Instance.RemoveChallengeFTUE();
        MonoSingleton<SaveHelpers>.Instance.SetViewedChallengeFTUE();
    }
}
