/*
 * Popup offering to continue after game over: each button plays the menu select sound on the
 * master channel at full volume, then asks the game manager to resume the run or end it.
 */
using Core.Audio;
using Core.Utils;
using UnityEngine;
using UnityEngine.UI;

public class GameOverVideoOpportunityMenu : PopupBase
{
    public const string ENDLESS_CONTINUE_AD_LOCATION = "endless_continue";

    private const float SFX_WAIT_TIME = 0.3f;

    public void OnContinueWithVideoPressed()
    {
        MonoSingleton<AudioManager>.Instance.PlayOneShot(AudioClips.MENU_SELECT, AudioChannels.CHANNEL_MASTER, 1f);
        MonoSingleton<GameManager>.Instance.ContinueFromGameOver();
    }

    public void OnWantsGameOverPressed()
    {
        MonoSingleton<AudioManager>.Instance.PlayOneShot(AudioClips.MENU_SELECT, AudioChannels.CHANNEL_MASTER, 1f);
        MonoSingleton<GameManager>.Instance.GameOverNoContinue();
    }
}
