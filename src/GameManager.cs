/*
 * Runs one game session at a time by building a level, a gameplay screen and peg spawner state for
 * either an endless run or a challenge level, and tearing them down again through RemoveAll. An
 * endless run resumes from a JSON save when one exists. A new round starts only after both the
 * cannon and the basket report ready; then the spawner, level and screen advance and progress is
 * saved. Game-over paths branch by mode into delayed coroutines that show finish, win or lose
 * menus. The running coroutine is kept so that restart and exit calls can cancel it. Cannon input
 * is gated by one flag that the XP reward popup, the pause path and the tutorial all affect.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Core.Audio;
using Core.Utils;
using UI;
using UnityEngine;

public class GameManager : MonoSingleton<GameManager>
{
	/// <summary>
	/// Seconds to wait before the endless level-finished screen appears, and before the challenge
	/// lose menu appears.
	/// </summary>
	private const float GAME_OVER_SCREEN_DISPLAY_DELAY = 1.0f;
	private const float GAME_OVER_VIDEO_FOR_CONTINUE_DELAY = 0.5f;
	/// <summary>
	/// Seconds between declining a continue and the finish screen, so the pegs can be seen falling
	/// first.
	/// </summary>
	private const float GAME_OVER_PEG_FALL_DELAY = 1.5f;
	/// <summary>
	/// Level key stored in m_CurrentLevel for every endless or FTUE run; the used-continue flag is
	/// saved under this key.
	/// </summary>
	public const string ENDLESS_LEVEL_TEMP = "ENDLESS";    
    /// <summary>
    /// Set only by LoadChallengeLevel and cleared by SetupForPlayLevel; RestartLevel treats an FTUE
    /// run with this null as an endless run.
    /// </summary>
    private PlinkoServerObject.Level m_currentChallengeLevelObject;
    private GameType m_currentGameType;
    [SerializeField]
	private Canvas m_canvas;
	[SerializeField]
	private Transform m_levelsRoot;
	[SerializeField]
	private Transform m_playerRoot;
	[SerializeField]
	private Transform m_ballCont;
    [SerializeField]
    private GameObject m_prefabHUD;
	[SerializeField]
	private GameObject m_prefabPauseMenu;
	[SerializeField]
	private GameObject m_prefabHomeMenu;
	[SerializeField]
	private GameObject m_prefabChallenge;
	[SerializeField]
	private GameObject m_prefabGameOverOpportunityMenu;
	[SerializeField]
	private GameObject m_prefabGameOverChallenge;
	[SerializeField]
	private GameObject m_prefabChallengeWon;
	[SerializeField]
	private GameObject m_prefabLevelFinished;
	[SerializeField]
	private GameObject m_prefabLevel;
	[SerializeField]
	private GameObject m_prefabTutorial;
	[SerializeField]
	private PlayerCamera m_playerCamera;
	[SerializeField]
	public PegSpawner m_pegSpawner;
    [SerializeField]
    private GameObject m_ratePopUpPrefab;

	private HomeMenu m_mainMenu;
	private GameplayScreen m_gameplayScreen;
	private PauseMenu m_pauseMenu;
	private Tutorial m_tutorial;
	private Level m_level;
	private LevelFinished m_levelFinished;
    private GameOverVideoOpportunityMenu m_gameOverVideoOpportunityMenu;
    private GameOverChallenge m_gameOverChallenge;
    private ChallengeWonMenu m_wonChallengeMenu;
	/// <summary>
	/// Raw input gate; readers also require that no tutorial is showing, and while the XP reward is
	/// on screen, setters leave it unchanged.
	/// </summary>
	private bool m_cannonInteractionAllowed;
	/// <summary>
	/// Captured at the start of a play setup, before the run can raise it, and handed to the finish
	/// screen for comparison.
	/// </summary>
	private int m_previousHighScore;
    /// <summary>
    /// Round counter plus level, spawner and screen sub-states; it is written to JSON only in
    /// endless mode.
    /// </summary>
    private SaveState m_saveState;
    /// <summary>
    /// Both flags must be true to start a round; StartNextRound and RemoveAll reset them to false.
    /// </summary>
    private NextRoundReady m_nextRoundReady;
    private bool m_isXPRewardOnScreen;
	private string m_CurrentLevel = string.Empty;
    /// <summary>
    /// Cleared when a power-up is picked and set again when the cannon reports ready for the next
    /// round; it feeds GetIsShowWithWeapon.
    /// </summary>
    private bool m_IsWithWeapons = true;
    private UI.Screen m_loadingScreen;
    public bool m_LookAd = true;
    public bool m_GoToChallengeMenu = false;
    public bool m_GoToCustomise = false;
    public bool m_LevelGetBox = false;
    
    /// <summary>
    /// Subscribes the three handlers that OnDestroy removes, so handlers are not left registered
    /// after this object is gone.
    /// </summary>
    protected override void Awake()
	{
		base.Awake();
		Application.targetFrameRate = 60;
		GameEvents.PowerUpSelected += HandlePowerUpSelected;
		UIEvents.XPRewardOpened += HandleXPRewardOpen;
		UIEvents.XPRewardClosed += HandleXPRewardClosed;
	}

	protected override void Init()
	{
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		GameEvents.PowerUpSelected -= HandlePowerUpSelected;
		UIEvents.XPRewardOpened -= HandleXPRewardOpen;
		UIEvents.XPRewardClosed -= HandleXPRewardClosed;
	}

	/// <summary>
	/// The flag is set first so that later allow calls are ignored while the popup shows; input is
	/// blocked only while the game is not over.
	/// </summary>
	private void HandleXPRewardOpen()
	{
		m_isXPRewardOnScreen = true;

		if(!MonoSingleton<GameManager>.Instance.IsGameOver())
		{
			m_cannonInteractionAllowed = false;
		}
	}

	private void HandleXPRewardClosed()
	{
		m_isXPRewardOnScreen = false;

		if(!MonoSingleton<GameManager>.Instance.IsGameOver())
		{
			m_cannonInteractionAllowed = true;
		}
	}
	
	/// <summary>
	/// Hides the weapon display until CannonReadyForNextRoundStart restores it, and shows a
	/// power-up's description FTUE only if that power-up has not been seen.
	/// </summary>
	public void HandlePowerUpSelected(PowerUpType powerUp)
	{
        m_IsWithWeapons = false;
        if (!MonoSingleton<SaveHelpers>.Instance.GetHasSeenPowerUpFTUE( powerUp ))
        {
            MonoSingleton<FTUEManager>.Instance.CreatePowerUpDescFTUE( powerUp );
        }
    }
    public void ShowSplashScreen()
    {
        PlinkoScreenManager.PushScreen( PlinkoScreenManager.Screen.LOADING_SCREEN, false );
    }
    private void InitFTUE(bool isChallengeMainGameMode)
    {
        MonoSingleton<GameManager>.Instance.InitFTUELevel(isChallengeMainGameMode);
    }

    public void PlayFromHome()
	{
		SetupForPlayLevel(false);        
    }

    /// <summary>
    /// Game type ends as FTUE on both branches, which overrides the CHALLENGE type that
    /// LoadChallengeLevel sets; the challenge branch always starts at level index 0.
    /// </summary>
    public void InitFTUELevel(bool isChallengeMainGameMode)
    {
        if (!isChallengeMainGameMode)
        {
            SetupForPlayLevel(true);			
        }
        else
        {
            MonoSingleton<LevelManager>.Instance.SetCurrentLevel(0);
            LoadChallengeLevel(MonoSingleton<LevelManager>.Instance.GetLevelFromIndex(0));
        }
        m_currentGameType = GameType.FTUE;
    }

    public GameType GetGameType()
    {
        return m_currentGameType;
    }

	public void RestartLevel()
    {
        // Clears the spawner's game-over state before rebuilding, so IsGameOver reads false for
        // the new run.
        m_pegSpawner.SetGameOver( false );
        // Stops a pending game-over menu coroutine so it cannot open over the restarted run.
        if (m_gameOverTimerCoroutine != null)
        {
            StopCoroutine(m_gameOverTimerCoroutine);
            m_gameOverTimerCoroutine = null;
        }
		// The && binds tighter than ||, so this branch covers ENDLESS, or FTUE with no challenge
		// level loaded; CHALLENGE, and FTUE started from a challenge level, reload the current
		// challenge index instead.
		if (m_currentGameType == GameType.ENDLESS || m_currentGameType == GameType.FTUE && m_currentChallengeLevelObject == null)
		{
			// With the save cleared, SetupForPlayLevel finds no JSON and starts a fresh run at
			// round 1.
			MonoSingleton<SaveHelpers>.Instance.ClearEndlessSaveLevel();
			SetupForPlayLevel(false);
		}
		else
        {   
            LoadChallengeLevel(MonoSingleton<LevelManager>.Instance.GetLevels()[MonoSingleton<LevelManager>.Instance.GetCurrentLevel()]);
        }
        SetCannonInteractionAllowed(true);
    }

	public void PopBackToMainMenu()
    {
		if (m_gameOverTimerCoroutine != null)
		{
			StopCoroutine(m_gameOverTimerCoroutine);
			m_gameOverTimerCoroutine = null;
		}
		SetupForMainMenu();
	}

    public void PopBackToChallenge()
    {
        if (m_gameOverTimerCoroutine != null)
        {
            StopCoroutine(m_gameOverTimerCoroutine);
            m_gameOverTimerCoroutine = null;
        }
        RemoveAll();
        RemoveAllBalls();
        PlinkoScreenManager.ReplaceScreen(PlinkoScreenManager.Screen.LEVEL_SELECT_SCREEN, false);
    }

    /// <summary>
    /// Delegates to the gameplay screen; returns false whenever no screen has been set up.
    /// </summary>
    public bool IsTouchDownPositionOnAnyCanvasButton(Vector2 touchPos)
    {
		if(m_gameplayScreen != null)
		{
			return m_gameplayScreen.IsTouchDownPositionOnButton(touchPos);
		}

        return false;
    }

	/// <summary>
	/// The menu reference doubles as the paused state, so repeated calls are no-ops and IsPaused
	/// simply checks it; timeScale 0 freezes time-based updates until UnPauseGame restores 1.
	/// </summary>
	public void PauseGame()
	{
		if (m_pauseMenu == null)
		{
			Time.timeScale = 0f;
			GameObject go = Instantiate(m_prefabPauseMenu);
			go.transform.SetParent(m_canvas.transform, false);

			m_pauseMenu = go.GetComponent<PauseMenu>();
			m_pauseMenu.Init();
			GameEvents.SendInGamePausedEvent(true);
		}
	}

    public bool IsPaused()
    {
        return m_pauseMenu != null;
    }    

	public void UnPauseGame()
	{
		if (m_pauseMenu != null)
		{
			Time.timeScale = 1f;
			Destroy(m_pauseMenu.gameObject);
			m_pauseMenu = null;
			GameEvents.SendInGamePausedEvent(false);
		}
	}

	public void AwardNewGameBall()
	{
		m_level.AwardNewGameBall();
	}
		
	/// <summary>
	/// Once the current cannon has fired, input stays off whatever allow says, so resuming mid-shot
	/// cannot re-enable aiming.
	/// </summary>
	public void SetCannonInteractionAllowedFromPause(bool allow)
    {
		if(m_isXPRewardOnScreen)
		{
			return;
		}

		CannonController cannonController = m_level.GetCannonController();
		Cannon cannon = cannonController.GetCurrentCannon();

		if (cannon.GetHasCannonFired())
        {
            m_cannonInteractionAllowed = false;
        }
        else
        {
            m_cannonInteractionAllowed = allow;
        }
    }

    public void SetCannonInteractionAllowed(bool allow)
    {
		if(m_isXPRewardOnScreen)
		{
			return;
		}

        m_cannonInteractionAllowed = allow;
    }
    /// <summary>
    /// The cannon and basket may report in either order; whichever arrives second triggers the
    /// round start.
    /// </summary>
    public void CannonReadyForNextRoundStart()
    {
        m_IsWithWeapons = true;
        m_nextRoundReady.m_cannonDone = true;
        CheckForNextRoundStart();
    }    
    /// <summary>
    /// True only when the server setting is on and either the player has seen the power-up FTUE or
    /// the round has reached the minimum, e.g. minimum 5: round 3 unseen gives false, round 5 gives
    /// true.
    /// </summary>
    public bool IsPowerUpAlwaysOn()
    {
        PlinkoServerObject.PlinkoGameSettings gameSettings = PlinkoGameSettingsManager.Instance.GetGameSettings();
        bool powerupAlwaysOn = gameSettings.powerUpSettings.alwaysOn;
        bool achieveLevelDone = MonoSingleton<GameManager>.Instance.GetRoundNumber() >= gameSettings.powerUpSettings.minRoundForPowerUpAlwaysOn;

        bool hasSeenPowerupFTUE = MonoSingleton<SaveHelpers>.Instance.GetHasSeenPowerUpFTUE();
        if ( powerupAlwaysOn )
        {
            if (hasSeenPowerupFTUE || achieveLevelDone)
            {
                return true;
            }
        }

        return false;
    }
    public void BasketReadyForNextRoundStart()
    {
        m_nextRoundReady.m_basketDone = true;
        CheckForNextRoundStart();
    }
    
    private void CheckForNextRoundStart()
    {
        if( m_nextRoundReady.m_cannonDone && m_nextRoundReady.m_basketDone )
        {
            StartNextRound();
        }
    }    

    /// <summary>
    /// The spawner always advances, but the round counter, level and screen advance only while no
    /// finish screen exists. The ready flags are reset, so the next round again needs both reports.
    /// </summary>
    private void StartNextRound()
    {     
        m_pegSpawner.StartNextRound();
        m_nextRoundReady.m_basketDone = false;
        m_nextRoundReady.m_cannonDone = false;

        if (m_levelFinished == null)
        {
            m_saveState.m_currentLevelScore++;
            m_level.StartNextRound();
            m_gameplayScreen.StartNextRound();
        }

        TryShowPegDeathFTUE();
    }

    public void NextRoundStarted()
    {
        SaveProgress();
    }
    
	public void PowerUpAcquired()
	{
		SaveProgress();
	}

	/// <summary>
	/// All three sub-states are refreshed in every mode, but only an endless run writes the highest
	/// level and the JSON save; challenge progress stays in memory.
	/// </summary>
	public void SaveProgress()
	{
		m_saveState.m_levelSaveState = m_level.GenerateSaveState();
		m_saveState.m_pegSpawnerSaveState = m_pegSpawner.GenerateSaveState();
		m_saveState.m_gameplayScreenSaveState = m_gameplayScreen.GenerateSaveState();

		if (MonoSingleton<GameManager>.Instance.GetGameType() == GameType.ENDLESS)
		{
			MonoSingleton<SaveHelpers>.Instance.SetHighestEndlessLevel(m_saveState.m_currentLevelScore);	
			string jsonString = JsonUtility.ToJson(m_saveState);
			MonoSingleton<SaveHelpers>.Instance.PerformEndlessSaveLevel(jsonString);
		}
	}

    public int GetRoundNumber()
    {
        return m_saveState.m_currentLevelScore;
    }

    public CannonController.CannonType GetCannonType()
	{
		return m_level.GetCannonType();
	}

	public Transform GetCanvasTransform()
	{
		return m_canvas.transform;
    }

    /// <summary>
    /// A live tutorial blocks cannon input even when the flag is true.
    /// </summary>
    public bool GetCannonInteractionAllowed()
    {
        return m_cannonInteractionAllowed && m_tutorial == null;
    }

    public bool GetIsShowWithWeapon()
    {
        return m_cannonInteractionAllowed && m_tutorial == null && m_IsWithWeapons;
    }
    
    public bool IsTutorialOn()
    {
        return m_tutorial!=null;
    }

    /// <summary>
    /// True only when no power-up is active: a NORMAL cannon, no no-budge effect on the spawner and
    /// a NORMAL basket.
    /// </summary>
    public bool CanShowPowerUpButton()
    {
        CannonController.CannonType cannonType = GetCannonType();
        bool noCannonPowerUp = cannonType == CannonController.CannonType.NORMAL;
        bool noBudgePowerUp = !m_pegSpawner.IsNoBudgeActive();
        BasketController.BasketType basketType = m_level.GetBasketController().GetBasketType();
        bool noBasketPowerUp = basketType == BasketController.BasketType.NORMAL;
        return noCannonPowerUp && noBudgePowerUp && noBasketPowerUp;
    }

    private Coroutine m_gameOverTimerCoroutine;

	/// <summary>
	/// Endless game over: sends the event now and opens the finish screen after
	/// GAME_OVER_SCREEN_DISPLAY_DELAY.
	/// </summary>
	public void GameOver()
	{
        GameEvents.SendEndlessGameOver();
        m_gameOverTimerCoroutine = StartCoroutine(ShowLevelFinishedScreen());
	}

    /// <summary>
    /// A win stops the spawner, shows the win menu at once and increments a persisted win counter,
    /// e.g. 2 becomes 3. A loss shows its menu after the delay, with the coroutine kept for
    /// cancellation.
    /// </summary>
    public void GameOverChallengeMode(bool win)
    {
        GameEvents.SendChallengeGameOver(win);
        MonoSingleton<GameManager>.Instance.SetCannonInteractionAllowed( false );
        if (win)
        {
            m_pegSpawner.SetGameOver(true);
            MonoSingleton<AudioManager>.Instance.PlayOneShot(AudioClips.INGAME_YOUWIN);
            ShowWonChallenge();

            int timesBeatenChallenges = SaveDataManager.GetInt("TIMES_BEATEN_CHALLENGES", 0);
            timesBeatenChallenges++;
            SaveDataManager.SetInt("TIMES_BEATEN_CHALLENGES", timesBeatenChallenges);
        }
        else
        {
            MonoSingleton<AudioManager>.Instance.PlayOneShot(AudioClips.INGAME_YOULOSE);
            m_gameOverTimerCoroutine = StartCoroutine(WaitAndShowMenu(GAME_OVER_SCREEN_DISPLAY_DELAY));
        }
    }

    private IEnumerator WaitAndShowMenu(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);

        ShowGameOverChallenge();
    } 

    /// <summary>
    /// The analytics event name ends with the current level index; the menu is parented to the
    /// canvas without keeping world position, and the XP bar is lifted above it.
    /// </summary>
    private void ShowWonChallenge()
    {       
        EventPush.PushEvent("success_challenge_level_" + MonoSingleton<LevelManager>.Instance.GetCurrentLevel());
        GameObject go = Instantiate(m_prefabChallengeWon);
        go.transform.SetParent(m_canvas.transform, false);

        m_wonChallengeMenu = go.GetComponent<ChallengeWonMenu>();
        m_wonChallengeMenu.Init(m_gameplayScreen.GetXPBar());

        m_gameplayScreen.ShowXPBarOnTop();
    }

    private void ShowGameOverChallenge()
    {
        EventPush.PushEvent("fail_challenge_level_" + MonoSingleton<LevelManager>.Instance.GetCurrentLevel());
        GameObject go = Instantiate(m_prefabGameOverChallenge);
        go.transform.SetParent(m_canvas.transform, false);

        m_gameOverChallenge = go.GetComponent<GameOverChallenge>();
        m_gameOverChallenge.Init(m_gameplayScreen.GetXPBar());

        m_gameplayScreen.ShowXPBarOnTop();
    }

    /// <summary>
    /// Removes the continue offer first so it cannot remain over the finish screen.
    /// </summary>
    public void GameOverNoContinue()
    {
        if(m_gameOverVideoOpportunityMenu != null)
        {
            Destroy(m_gameOverVideoOpportunityMenu.gameObject);
            m_gameOverVideoOpportunityMenu = null;
        }

        m_gameOverTimerCoroutine = StartCoroutine(GameOverAfterShowingPegsFall());
    }

    private IEnumerator GameOverAfterShowingPegsFall()
    {
        // The event fires before the wait, so the pegs fall during GAME_OVER_PEG_FALL_DELAY.
        GameEvents.SendEndlessGameOver();
        yield return new WaitForSeconds(GAME_OVER_PEG_FALL_DELAY);
        SetupForLevelFinished();

        m_gameplayScreen.ShowXPBarOnTopOfUI();
    }
	
	/// <summary>
	/// Records that a continue was used under the current level key, then resumes the level and the
	/// spawner.
	/// </summary>
	public void ContinueFromGameOver()
	{
        if (m_gameOverVideoOpportunityMenu != null)
        {
            Destroy(m_gameOverVideoOpportunityMenu.gameObject);
            m_gameOverVideoOpportunityMenu = null;
        }
	    SaveDataManager.SetBool("Used_Continue_", m_CurrentLevel, true);
		m_level.ContinueFromGameOver();
		m_pegSpawner.ContinueFromGameOver();
	}
    
    /// <summary>
    /// The game type is chosen from the server setting before RestartLevel, because RestartLevel
    /// branches on it: ENDLESS gives a fresh endless run, CHALLENGE reloads the current challenge.
    /// </summary>
    public void FinishTutorial()
    {
        MonoSingleton<SaveHelpers>.Instance.SetTutorialComplete();

        PlinkoServerObject.PlinkoGameSettings gameSettings = PlinkoGameSettingsManager.Instance.GetGameSettings();
        if( gameSettings.isChallengeMainGameMode )
        {
            MonoSingleton<SaveHelpers>.Instance.SetViewedChallengeFTUE();
            m_currentGameType = GameType.CHALLENGE;
        }
        else
        {
            m_currentGameType = GameType.ENDLESS;
        }

        RestartLevel();

		if( m_tutorial != null )
		{
			Destroy( m_tutorial.gameObject );
		}
        m_gameplayScreen.TryShowFirstRoundsFTUE();
		MonoSingleton<SaveHelpers>.Instance.ClearEndlessHighscore();
	}

    /// <summary>
    /// Drops the reference without destroying anything, which lifts the tutorial block in
    /// GetCannonInteractionAllowed.
    /// </summary>
    public void SetTutorialToNull()
    {
        m_tutorial = null;
    }

	public Level GetLevel()
	{
		return m_level;
	}

	public Canvas GetCanvas()
	{
		return m_canvas;
    }

    public void ShowChallengeMenu()
    {
        RemoveAll();
        RemoveAllBalls();
        PlinkoScreenManager.ReplaceAllScreens(PlinkoScreenManager.Screen.LEVEL_SELECT_SCREEN);
    }

    public void SetupForMainMenu()
	{
		RemoveAll();
        RemoveAllBalls();
        PlinkoScreenManager.ReplaceScreen( PlinkoScreenManager.Screen.HOME_SCREEN, false );        
	}

    private IEnumerator ShowLevelFinishedScreen()
    {
        yield return new WaitForSeconds(GAME_OVER_SCREEN_DISPLAY_DELAY);
        SetupForLevelFinished();
    }

    /// <summary>
    /// Restores normal time so an earlier pause cannot freeze the menu. It passes this run's round
    /// and the high score captured at setup, and clears an endless save so the finished run is not
    /// resumed later.
    /// </summary>
    private void SetupForLevelFinished()
    {
        Time.timeScale = 1.0f;
        GameObject go = Instantiate(m_prefabLevelFinished);
        go.transform.SetParent(m_canvas.transform, false);
        m_levelFinished = go.GetComponent<LevelFinished>();
        m_levelFinished.Initialise(m_saveState.m_currentLevelScore, m_previousHighScore, m_gameplayScreen.GetXPBar());
        
        MonoSingleton<SaveHelpers>.Instance.SetHighestEndlessLevel(m_saveState.m_currentLevelScore);
        m_gameplayScreen.ShowXPBarOnTopOfUI();

        if (GetGameType() == GameType.ENDLESS)
        {
            MonoSingleton<SaveHelpers>.Instance.ClearEndlessSaveLevel();
        } 
    }
    private IEnumerator WaitToShowGameOverContinue()
    {
        yield return new WaitForSeconds(GAME_OVER_VIDEO_FOR_CONTINUE_DELAY);
        SetupForGameOverContinueOpportunity();
    }

    private void SetupForGameOverContinueOpportunity()
    {
        GameObject go = Instantiate(m_prefabGameOverOpportunityMenu);
        go.transform.SetParent(m_canvas.transform, false);
        m_gameOverVideoOpportunityMenu = go.GetComponent<GameOverVideoOpportunityMenu>();
    }

	/// <summary>
	/// Order matters. Old objects are removed before the screen and level are created; the level
	/// must exist before Initialise; HUD positions need the initialised level; and the final save
	/// records the new run at once.
	/// </summary>
	private void SetupForPlayLevel(bool isFTUE = false)
	{
		if (isFTUE)
		{
			m_currentGameType = GameType.FTUE;
		}
		else
		{
			m_currentGameType = GameType.ENDLESS;
		}

		m_CurrentLevel = ENDLESS_LEVEL_TEMP;
        m_currentChallengeLevelObject = null;

		Time.timeScale = 1.0f;
		// Read before RemoveAll and before any save, so it reflects the best score from earlier
		// runs only.
		m_previousHighScore = MonoSingleton<SaveHelpers>.Instance.GetHighestEndlessLevel();

		RemoveAll();

		m_cannonInteractionAllowed = true;
        m_pegSpawner.SetGameOver(false);

        m_gameplayScreen = PlinkoScreenManager.ReplaceAllScreens( PlinkoScreenManager.Screen.GAME_SCREEN ).GetComponent<GameplayScreen>();

        // Null here lets the branches below decide between a resumed state and a fresh one.
        m_saveState = null;

        // Until the tutorial is complete, the full tutorial runs and no endless save is resumed.
        if (!MonoSingleton<SaveHelpers>.Instance.GetTutorialComplete())
        {
            ShowFTUE();
        }
        else 
        {           
            var endlessSaveLevel = MonoSingleton<SaveHelpers>.Instance.GetEndlessSave();
            if ( !string.IsNullOrEmpty(endlessSaveLevel))
            {
                m_saveState = JsonUtility.FromJson<SaveState>(endlessSaveLevel);
            }
            else
            {
                TryShowSimpleFTUE();
            }
        }
		
		// Fresh run: session counters are zeroed, the round starts at SaveState's default of 1,
		// and the used-continue flag is reset for this level key.
		if( m_saveState == null )
		{
		    SaveDataManager.SetLong("SESSION_SAVED_PLAYING_DURATION", 0);
		    SaveDataManager.SetInt("POWERUPS_USED_COUNT", 0);
		    m_saveState = new SaveState();
		    SaveDataManager.SetBool("Used_Continue_", m_CurrentLevel, false);
		}
        m_gameplayScreen.Initialise( m_saveState.m_gameplayScreenSaveState );

		CreateLevel();

        m_level.Initialise( m_saveState.m_levelSaveState );
        m_pegSpawner.Initialise(m_saveState.m_pegSpawnerSaveState);
        m_gameplayScreen.SetupHUDPositions(m_level.GetWorldHUDMarkerPosition());

        SaveProgress();
	}

    /// <summary>
    /// Reached only for a fresh endless run; it shows the in-game tutorial variant when the server
    /// enables it.
    /// </summary>
    private void TryShowSimpleFTUE()
    {
        PlinkoServerObject.PlinkoGameSettings gameSettings = PlinkoGameSettingsManager.Instance.GetGameSettings();
        PlinkoServerObject.PlinkoGameSettings.FTUESettings ftueSettings = gameSettings.ftueSettings;
        if (ftueSettings.simpleFTUEAlwaysOn)
        {
            ShowFTUE(true);
        }
    }

    /// <summary>
    /// inGame picks the short in-game tutorial; otherwise the full one is configured.
    /// </summary>
    private void ShowFTUE(bool inGame=false)
    {
        m_tutorial = Instantiate(m_prefabTutorial, m_canvas.transform, false).GetComponent<Tutorial>();
        if (inGame)
        {
            m_tutorial.PlayInGameFTUE();
        }
        else
        {
            m_tutorial.Config();
        }
    }

    /// <summary>
    /// Unlike endless play, a challenge always starts from a new SaveState filled from the server
    /// level, with the round at 0, and nothing is written to disk.
    /// </summary>
    public void LoadChallengeLevel(PlinkoServerObject.Level level)
    {
        m_currentGameType = GameType.CHALLENGE;
        m_currentChallengeLevelObject = level;
        Time.timeScale = 1.0f;

        RemoveAll();

        m_cannonInteractionAllowed = true;
        m_pegSpawner.SetGameOver( false );

        m_gameplayScreen = PlinkoScreenManager.ReplaceAllScreens( PlinkoScreenManager.Screen.GAME_SCREEN ).GetComponent<GameplayScreen>();
        
        CreateLevel();

        m_saveState = new SaveState();

        if (!MonoSingleton<SaveHelpers>.Instance.GetTutorialComplete())
        {
            ShowFTUE();
        }

        m_saveState.FillFromLevel(level);
        
        m_gameplayScreen.Initialise( m_saveState.m_gameplayScreenSaveState );
        m_level.Initialise( m_saveState.m_levelSaveState );
        m_pegSpawner.Initialise( m_saveState.m_pegSpawnerSaveState );
        m_gameplayScreen.SetupHUDPositions( m_level.GetWorldHUDMarkerPosition() );
    }

    /// <summary>
    /// SetParent keeps the world position, so the level stays where the prefab places it under
    /// m_levelsRoot.
    /// </summary>
    private void CreateLevel()
    {
        GameObject go = Instantiate(m_prefabLevel);
        go.transform.SetParent(m_levelsRoot);
        m_level = go.GetComponent<Level>();
    }

    /// <summary>
    /// Destroy is deferred to the end of the frame, so the child list stays intact while the loop
    /// walks it.
    /// </summary>
    private void RemoveAllBalls()
    {
        foreach (Transform balls in m_ballCont.transform)
        {
            Destroy(balls.gameObject);
        }
    }
    public bool IsGameOver()
    {
        return m_pegSpawner.IsGameOver();
    }

    /// <summary>
    /// Does nothing when the server disables it, when it has already been seen, or when the top row
    /// has no pegs.
    /// </summary>
    public void TryShowPegDeathFTUE()
    {
        PlinkoServerObject.PlinkoGameSettings gameSettings = PlinkoGameSettingsManager.Instance.GetGameSettings();
        PlinkoServerObject.PlinkoGameSettings.FTUESettings ftueSettings = gameSettings.ftueSettings;

        if( !ftueSettings.showDeathLineFTUE )
        {
            return;
        }

        bool alreadySeen = MonoSingleton<SaveHelpers>.Instance.GetHasSeenDeathLineFTUE();
        if( !alreadySeen )
        {
            List<GameObject> pegs = m_pegSpawner.GetPegFromTopRow();
            if( pegs != null && pegs.Count >= 1 )
            {
                MonoSingleton<FTUEManager>.Instance.CreateDeathLineFTUE( pegs );
            }
        }
    }

    /// <summary>
    /// Each overlay is destroyed and its field set to null, because the null checks in IsPaused,
    /// IsTutorialOn and StartNextRound read these fields as state. The gameplay screen is not
    /// destroyed here; callers replace it through the screen manager.
    /// </summary>
    private void RemoveAll()
	{
		if (m_mainMenu != null)
		{
			Destroy(m_mainMenu.gameObject);
			m_mainMenu = null;
		}

        if (m_level != null)
		{
			Destroy(m_level.gameObject);
			m_level = null;
		}

        if (m_levelFinished != null)
		{
			Destroy(m_levelFinished.gameObject);
			m_levelFinished = null;
		}

		if (m_tutorial != null)
		{
			Destroy(m_tutorial.gameObject);
			m_tutorial = null;
		}

		if (m_pauseMenu != null)
		{
			Destroy(m_pauseMenu.gameObject);
			m_pauseMenu = null;
		}

		if (m_gameOverVideoOpportunityMenu != null)
		{
			Destroy(m_gameOverVideoOpportunityMenu.gameObject);
			m_gameOverVideoOpportunityMenu = null;
		}

        if(m_gameOverChallenge != null)
        {
            Destroy(m_gameOverChallenge.gameObject);
            m_gameOverChallenge = null;
        }

        if(m_wonChallengeMenu != null)
        {
            Destroy(m_wonChallengeMenu.gameObject);
            m_wonChallengeMenu = null;
        }
        
        RemoveAllBalls();
        m_pegSpawner.RemovePegList();
        m_pegSpawner.Reset();
        // Clears half-finished ready reports so a report from the old run cannot count toward the
        // new one.
        m_nextRoundReady.m_basketDone = false;
        m_nextRoundReady.m_cannonDone = false;
        Time.timeScale = 1;
	}

	public Transform GetBallTransform()
    {
		return m_ballCont;
    }
    /// <summary>
    /// Reads the snapshot taken at the last SaveProgress, so it can lag behind the live screen; it
    /// needs a prior setup so that m_saveState is set.
    /// </summary>
    public bool IsPowerUpAvailable()
    {
        return m_saveState.m_gameplayScreenSaveState.m_powerUpAvailable;
    }

    public void SaveEndlessPlayDurationIfRequired()
    {
        if (m_gameplayScreen != null)
        {
            m_gameplayScreen.SaveDurationOnPause();
        }
    }


    /// <summary>
    /// Serialised with JsonUtility for the endless save; the round defaults to 1 for a fresh
    /// endless run, while FillFromLevel sets 0 for challenges, so the first StartNextRound makes it
    /// 1.
    /// </summary>
    [Serializable]
    public class SaveState
    {
        public int m_currentLevelScore = 1;
        public Level.SaveState m_levelSaveState;
        public PegSpawner.SaveState m_pegSpawnerSaveState;
        public GameplayScreen.SaveState m_gameplayScreenSaveState;
        
        public void FillFromLevel(PlinkoServerObject.Level level)
        {
            m_levelSaveState = new Level.SaveState();
            m_pegSpawnerSaveState = new PegSpawner.SaveState();
            m_gameplayScreenSaveState = new GameplayScreen.SaveState();

            m_currentLevelScore = 0;

            m_levelSaveState.FillFromLevel(level);
            m_pegSpawnerSaveState.FillFromLevel(level);
            m_gameplayScreenSaveState.FillFromLevel(level);
        }
    }

    public enum GameType
    {
        ENDLESS,
        CHALLENGE,
        FTUE,
	}

	/// <summary>
	/// A struct held as a field, so writes through m_nextRoundReady change the stored flags in
	/// place.
	/// </summary>
	private struct NextRoundReady
    {
        public bool m_cannonDone;
        public bool m_basketDone;
    }

    public enum PowerUpType
    {
        CANNON_SHOTGUN,
        CANNON_EXTRA_AIM,
        CANNON_EXPLOSIVE,
        CANNON_LASER,
        BASKET_BUMPER,
        BASKET_XL,
        NO_BUDGE,
    }
}
