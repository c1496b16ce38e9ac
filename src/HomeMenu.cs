/*
 * Home screen input: each button plays a UI sound, then hands off to GameManager, the screen stack
 * or the settings pop-up. Start keeps the menu music running.
 */
using Core.Audio;
using Core.Utils;
using UI;
using UnityEngine;

public class HomeMenu : XPBarScreen
{
	[SerializeField] private SettingsPopUp m_settingsPopUp;

	protected override void Start()
	{
		base.Start();

		// The menu track starts only when the music channel is silent, so returning home does not
		// restart a track that is already playing.
		if (!MonoSingleton<AudioManager>.Instance.GetChannel(AudioChannels.CHANNEL_MUSIC).GetAudioSource().isPlaying)
		{
			MonoSingleton<AudioManager>.Instance.Play(AudioClips.BALL_BLAST_MENU_BG, AudioChannels.CHANNEL_MUSIC);
		}
	}

	public void OnPlayPressed()
	{
		MonoSingleton<AudioManager>.Instance.PlayOneShot(AudioClips.MENU_START);
		// Menu music is stopped before gameplay starts.
		MonoSingleton<AudioManager>.Instance.Stop(AudioChannels.CHANNEL_MUSIC);
		MonoSingleton<GameManager>.Instance.PlayFromHome();
	}

	public void OnChallengePressed()
	{
		MonoSingleton<AudioManager>.Instance.PlayOneShot(AudioClips.MENU_SELECT);
		MonoSingleton<GameManager>.Instance.m_GoToChallengeMenu = true;
		MonoSingleton<GameManager>.Instance.ShowChallengeMenu();
	}

	public void OnCustomisePressed()
	{
		MonoSingleton<AudioManager>.Instance.PlayOneShot(AudioClips.MENU_SELECT);
		MonoSingleton<GameManager>.Instance.m_GoToCustomise = true;
		PlinkoScreenManager.PushScreen(PlinkoScreenManager.Screen.CUSTOMIZATION_SCREEN);
	}

	public void OnSettingsPressed()
	{
		MonoSingleton<AudioManager>.Instance.PlayOneShot(AudioClips.MENU_SELECT);
		// The pop-up is activated before Init, so Init runs on an active object.
		m_settingsPopUp.gameObject.SetActive(true);
		m_settingsPopUp.Init();
	}
}
