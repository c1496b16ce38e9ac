/*
 * Runs the in-game HUD: the round or level label, the power-up button, the first-rounds tutorial
 * overlay and endless-mode play time. Awake subscribes to game events and OnDestroy removes those
 * subscriptions. The power-up handlers set the button and the SaveState flag together, so a
 * restored game shows the button again. Initialise must run before any power-up event arrives,
 * because the handlers read m_saveState. Play time is counted from m_playStartTime, which is reset
 * on Initialise, on each saved pause and on unpause.
 */
using System;
using Core.Audio;
using Core.Localisation;
using Core.Utils;
using Core.XP;
using UI;
using UnityEngine;
using UnityEngine.UI;

public class GameplayScreen : XPBarScreen, PowerUpAvailable.IDelegate
{
	[SerializeField] private Text m_roundText;
	[SerializeField] private RectTransform m_hudRoot;
	[SerializeField] private RectTransform m_pauseButton;
	[SerializeField] private PowerUpAvailable m_powerUpAvailable;
	[SerializeField] private GameObject m_firstRoundsFTUE;

	/// <summary>
	/// GenerateSaveState returns this same object, so every flag change here is already part of
	/// what gets saved.
	/// </summary>
	private SaveState m_saveState;
	private float m_playStartTime;

	[Serializable]
	public class SaveState
	{
		public bool m_powerUpAvailable;

		/// <summary>
		/// The level argument is not read; filling from a level always starts with no power-up
		/// held.
		/// </summary>
		public void FillFromLevel(PlinkoServerObject.Level level)
		{
			m_powerUpAvailable = false;
		}
	}

	protected override void Awake()
	{
		base.Awake();
		GameEvents.PowerUpWon += HandlePowerUpWon;
		GameEvents.PowerUpSelected += HandlePowerUpSelected;
		GameEvents.PauseEvent += HandlePauseEvent;
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		GameEvents.PowerUpWon -= HandlePowerUpWon;
		GameEvents.PowerUpSelected -= HandlePowerUpSelected;
		GameEvents.PauseEvent -= HandlePauseEvent;
	}

	public void Initialise(SaveState saveState)
	{
		// A null state gives a fresh one, which means no power-up button.
		m_saveState = saveState != null ? saveState : new SaveState();
		m_playStartTime = Time.realtimeSinceStartup;
		m_powerUpAvailable.Initialise(this);
		m_powerUpAvailable.gameObject.SetActive(m_saveState.m_powerUpAvailable);
		m_firstRoundsFTUE.SetActive(false);
		ShowRound();
	}

	public void SetupHUDPositions(Vector3 worldPosition)
	{
		m_hudRoot.position = Camera.main.WorldToScreenPoint(worldPosition);
	}

	public void StartNextRound()
	{
		ShowRound();

		// The overlay is re-checked only while it is already showing. Initialise hides it, so
		// after that it appears only when TryShowFirstRoundsFTUE is called directly.
		if (m_firstRoundsFTUE.activeSelf)
		{
			TryShowFirstRoundsFTUE();
		}

		// XP per round is given only in endless mode, and only when LevelManager allows XP during
		// play.
		if (MonoSingleton<GameManager>.Instance.GetGameType() == GameManager.GameType.ENDLESS && MonoSingleton<LevelManager>.Instance.GiveXPDuringGameplay())
		{
			MonoSingleton<XPManager>.Instance.GiveXP(PlinkoGameSettingsManager.Instance.GetGameSettings().endlessXPLevelSettings.xpToGivePerLevel);
		}
	}

	private void ShowRound()
	{
		GameManager gameManager = MonoSingleton<GameManager>.Instance;
		if (gameManager.GetGameType() == GameManager.GameType.CHALLENGE)
		{
			// The level index is zero-based and shown one-based, so index 0 fills the format with
			// 1.
			m_roundText.text = string.Format(TextManager.Get("LevelSelect.Level"), MonoSingleton<LevelManager>.Instance.GetCurrentLevel() + 1);
		}
		else
		{
			m_roundText.text = string.Format(TextManager.Get("HUD.Round"), gameManager.GetRoundNumber());
		}
	}

	public SaveState GenerateSaveState()
	{
		return m_saveState;
	}

	public XPBar GetXPBar()
	{
		return m_XPBarGO;
	}

	public void ShowXPBarOnTopOfUI()
	{
		if (m_XPBarGO != null)
		{
			// Last sibling draws above every other child of the same parent.
			m_XPBarGO.transform.SetAsLastSibling();
		}
	}

	public bool IsTouchDownPositionOnButton(Vector2 touchPos)
	{
		// The null camera treats the point as being on a screen-space overlay canvas. The pause
		// button is tested first; the power-up area counts only while that button is active in the
		// hierarchy.
		if (RectTransformUtility.RectangleContainsScreenPoint(m_pauseButton, touchPos, null))
		{
			return true;
		}
		return m_powerUpAvailable.gameObject.activeInHierarchy && RectTransformUtility.RectangleContainsScreenPoint(m_powerUpAvailable.GetHitArea(), touchPos, null);
	}

	public void TryShowFirstRoundsFTUE()
	{
		PlinkoServerObject.PlinkoGameSettings.FTUESettings ftueSettings = PlinkoGameSettingsManager.Instance.GetGameSettings().ftueSettings;
		// With showFirstRoundsFTUEForXRounds = 3, the overlay shows for every round number up to
		// and including 3, and only while the settings switch is on.
		m_firstRoundsFTUE.SetActive(ftueSettings.firstRoundsFTUEOn && MonoSingleton<GameManager>.Instance.GetRoundNumber() <= ftueSettings.showFirstRoundsFTUEForXRounds);
	}

	public void SaveDurationOnPause()
	{
		if (MonoSingleton<GameManager>.Instance.GetGameType() == GameManager.GameType.ENDLESS)
		{
			long played = SaveDataManager.GetLong(BucketEndless.SESSION_SAVED_PLAYING_DURATION, 0);
			// Elapsed seconds become milliseconds added to the saved total: 12.5 s adds 12500.
			// Resetting the start time afterwards keeps the same stretch from being added twice.
			SaveDataManager.SetLong(BucketEndless.SESSION_SAVED_PLAYING_DURATION, played + (long)((Time.realtimeSinceStartup - m_playStartTime) * 1000f));
		}
		m_playStartTime = Time.realtimeSinceStartup;
	}

	private void HandlePauseEvent(bool isPaused)
	{
		// Pausing changes nothing here. Unpausing restarts the clock, so time spent paused is
		// never counted.
		if (!isPaused)
		{
			m_playStartTime = Time.realtimeSinceStartup;
		}
	}

	public void OnPausePressed()
	{
		MonoSingleton<AudioManager>.Instance.PlayOneShot(AudioClips.MENU_SELECT);
		MonoSingleton<GameManager>.Instance.PauseGame();
	}

	private void HandlePowerUpWon()
	{
		// A second power-up won while one is already held is ignored, so GameManager is told only
		// once.
		if (m_saveState.m_powerUpAvailable)
		{
			return;
		}

		m_saveState.m_powerUpAvailable = true;
		m_powerUpAvailable.gameObject.SetActive(true);
		m_powerUpAvailable.PlayIntro(true);
		MonoSingleton<GameManager>.Instance.PowerUpAcquired();

		if (!MonoSingleton<SaveHelpers>.Instance.GetHasSeenPowerUpFTUE())
		{
			MonoSingleton<FTUEManager>.Instance.CreatePowerUpFTUE();
		}
	}

	private void HandlePowerUpSelected(GameManager.PowerUpType powerUp)
	{
		// Whichever power-up type is selected, the held one is used up.
		RemovePowerUp();
	}

	public void RemovePowerUp()
	{
		m_saveState.m_powerUpAvailable = false;
		m_powerUpAvailable.gameObject.SetActive(false);
	}
}
