/*
 * Endless-mode tutorial popup. Init shows the first localised text and replaces it with the second
 * only when step is 1. Continue plays a sound, removes the tutorial and turns cannon input back
 * on.
 */
using UnityEngine;
using Core.Utils;
using Core.Localisation;
using Core.Audio;
using UnityEngine.UI;
public class EndlessTUE : MonoBehaviour {

    [SerializeField] Text m_text;

    public void Init(int step)
    {
        m_text.text = TextManager.Get("NewText.tishi1");
        if (step == 1)
            m_text.text = TextManager.Get("NewText.tishi2");
    }
    
    public void OnContinuePressed()
    {
        MonoSingleton<AudioManager>.Instance.PlayOneShot(AudioClips.MENU_SELECT, AudioChannels.CHANNEL_SFX);
        MonoSingleton<FTUEManager>.Instance.RemoveEndlessFTUE();
        MonoSingleton<GameManager>.Instance.SetCannonInteractionAllowed(true);

    }
}
