/*
 * Drives the pause overlay. While the overlay is open, cannon interaction is blocked, and two
 * objects show the audio on or off state. Each button plays a sound and then calls GameManager.
 * Retry restarts the level, and in endless mode it asks for confirmation first. Quit clears any
 * showing FTUE and returns to the challenge or main menu. Close re-enables the cannon and
 * unpauses. The system back event acts as close. At most one confirmation popup exists at a time;
 * it is tracked in m_areYouSureMenu and removed by RemoveAYS.
 */
using System;
using UnityEngine;
using Core.Utils;
using Core.Audio;
using PlinkoCore;
using Core.Events;

public class PauseMenu : PlinkoBaseBehaviour
{
	[SerializeField] private GameObject m_prefabAreYouSure = null;
	[SerializeField] private GameObject m_audioOffObject = null;
	[SerializeField] private GameObject m_audioOnObject = null;
	private AreYouSureMenu m_areYouSureMenu = null;

	protected override void Awake()
	{
		base.Awake();
		// Any power-up hand FTUE is removed as soon as the menu opens.
		MonoSingleton<FTUEManager>.Instance.RemovePowerUpHandFTUE();
		SetVolume();
		MonoSingleton<GameManager>.Instance.SetCannonInteractionAllowed(false);
	}

	// Use this for initialization
	protected override void Start()
	{
		base.Start();
		GeneralEvents.SystemBackPressed += AndroidBackButtonPressed;
	}

	private void AndroidBackButtonPressed()
	{
		OnPauseClosedPressed();
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		GeneralEvents.SystemBackPressed -= AndroidBackButtonPressed;
	}

	/// <summary>
	/// Repeats the Awake setup, so the audio icons and the cannon lock can be refreshed on an
	/// instance that already exists.
	/// </summary>
	public void Init()
	{
		SetVolume();
		MonoSingleton<GameManager>.Instance.SetCannonInteractionAllowed(false);
	}

	private void SetVolume()
	{
		// Exactly one of the two audio objects is left active, matching AudioEnabled.
		if (MonoSingleton<AudioManager>.Instance.AudioEnabled)
        {
            m_audioOffObject.SetActive(false);
            m_audioOnObject.SetActive(true);
        }
        else
        {
            m_audioOffObject.SetActive(true);
            m_audioOnObject.SetActive(false);
        }
	}

	public void OnRetryPressed()
	{
		MonoSingleton<AudioManager>.Instance.PlayOneShot(AudioClips.MENU_START, AudioChannels.CHANNEL_MASTER, 1f);

		// Only ENDLESS shows a confirmation popup, which receives the text key and ConfirmRestart;
		// every other game type restarts at once.
		if (MonoSingleton<GameManager>.Instance.GetGameType() == GameManager.GameType.ENDLESS)
		{
			CreateAreYouSure("AreYouSureMenu.Restart", ConfirmRestart);
		}
		else
		{
			ConfirmRestart();
		}
	}

	public void OnQuitPressed()
	{
		MonoSingleton<AudioManager>.Instance.PlayOneShot(AudioClips.MENU_BACK, AudioChannels.CHANNEL_MASTER, 1f);
		ConfirmQuit();
	}

	public void OnSoundPress()
	{
		if (MonoSingleton<AudioManager>.Instance.AudioEnabled)
		{
			MonoSingleton<Core.Audio.AudioManager>.Instance.PlayOneShot(AudioClips.MENU_TOGGLE_OFF, AudioChannels.CHANNEL_MASTER, 1f);
			// The second argument is passed as true on both toggle paths.
			MonoSingleton<AudioManager>.Instance.SetAudioEnable(false, true);

			m_audioOffObject.SetActive(true);
			m_audioOnObject.SetActive(false);
		}
		else
		{
			MonoSingleton<Core.Audio.AudioManager>.Instance.PlayOneShot(AudioClips.MENU_TOGGLE_ON, AudioChannels.CHANNEL_MASTER, 1f);
			MonoSingleton<AudioManager>.Instance.SetAudioEnable(true, true);

			m_audioOffObject.SetActive(false);
			m_audioOnObject.SetActive(true);
		}
	}

	public void OnPauseClosedPressed()
	{
		MonoSingleton<AudioManager>.Instance.PlayOneShot(AudioClips.MENU_BACK, AudioChannels.CHANNEL_MASTER, 1f);
		// Cannon interaction is restored through the pause-specific setter before unpausing.
		MonoSingleton<GameManager>.Instance.SetCannonInteractionAllowedFromPause(true);
		MonoSingleton<GameManager>.Instance.UnPauseGame();
	}

	private void CreateAreYouSure(string confirmKey, Action confirmCallback)
	{
		// The guard stops a second popup being created if retry is pressed again while one is
		// open.
		if (m_areYouSureMenu == null)
		{
			GameObject areYouSureObj = Instantiate(m_prefabAreYouSure);
			// Parenting to the menu's parent with worldPositionStays false places the popup beside
			// the pause menu, using its prefab's local layout.
			areYouSureObj.transform.SetParent(transform.parent, false);
			m_areYouSureMenu = areYouSureObj.GetComponent<AreYouSureMenu>();
			m_areYouSureMenu.Initialise(confirmKey, confirmCallback, CancelAYS);
		}
	}

	private void RemoveAYS()
	{
		if (m_areYouSureMenu != null)
		{
			Destroy(m_areYouSureMenu.gameObject);
			// Clearing the reference lets the next CreateAreYouSure build a fresh popup.
			m_areYouSureMenu = null;
		}
	}

	private void CancelAYS()
	{
		RemoveAYS();
	}

	private void ConfirmRestart()
	{
		RemoveAYS();
		MonoSingleton<GameManager>.Instance.RestartLevel();
	}

	private void ConfirmQuit()
	{
		// Any open confirmation popup is removed before leaving the screen.
		RemoveAYS();
		if (MonoSingleton<FTUEManager>.Instance.IsFTUEShowing())
		{
			MonoSingleton<FTUEManager>.Instance.RemoveFTUES();
		}
		// CHALLENGE goes back to the challenge screen; all other game types go back to the main
		// menu.
		if (MonoSingleton<GameManager>.Instance.GetGameType() == GameManager.GameType.CHALLENGE)
		{
			MonoSingleton<GameManager>.Instance.PopBackToChallenge();
		}
		else
		{
			MonoSingleton<GameManager>.Instance.PopBackToMainMenu();
		}
	}
}
