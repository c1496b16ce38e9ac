/*
 * Builds and runs the board's grid of pegs and forcefields. It spawns rows at shuffled columns,
 * restores a saved layout, advances the board when a round ends, and decides game over in
 * challenge and endless modes. Awake creates the shared lists and the column order, so it has to
 * run before Initialise or any round call. When a round ends, StartNextRound moves existing pegs
 * up and starts coroutines that spawn new rows at grid row 0. Forcefield captures are released
 * before every move and checked again after it. Pegs report back through the Peg.IDelegate
 * callbacks PegKilled and PegDeathAnimationFinished, which remove them from the list and destroy
 * them.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Core.Audio;
using Core.Utils;

public class PegSpawner : PlinkoCore.PlinkoBaseBehaviour, Peg.IDelegate
{
    /// <summary>
    /// Serializable snapshot of the board, with one list of peg states and one of forcefield
    /// states; GenerateSaveState produces it and LoadFromSaveGame consumes it.
    /// </summary>
    [System.Serializable]
    public class SaveState
    {
        public List<Peg.SaveState> pegSaveSaveList;
        public List<Forcefield.SaveState> forceFieldSaveSaveList;

        /// <summary>
        /// Replaces both lists with new ones, so when level.cells is null both lists end up empty.
        /// A cellType equal to FORCE_FIELD (8) becomes a forcefield state; every other value,
        /// including types this enum does not name, becomes a peg state.
        /// </summary>
        public void FillFromLevel(PlinkoServerObject.Level level)
        {
            pegSaveSaveList = new List<Peg.SaveState>();
            forceFieldSaveSaveList = new List<Forcefield.SaveState>();
            if (level.cells != null)
            {
                var cellCount = level.cells.Length;
                for (var index = 0; index < cellCount; index++)
                {
                    var cell = level.cells[index];
                    if (cell.cellType == (int)PegSpawner.TypeOfPegs.FORCE_FIELD)
                    {
                        var saveState = new Forcefield.SaveState();
                        saveState.FillFromLevelCell(cell);
                        forceFieldSaveSaveList.Add(saveState);
                    }
                    else
                    {
                        // The peg state is built with zero fields and ROUND, then filled from the
                        // cell.
                        var saveState = new Peg.SaveState(0, 0, 0, 0, 0, 0, PegSpawner.TypeOfPegs.ROUND);
                        saveState.FillFromLevelCell(cell);
                        pegSaveSaveList.Add(saveState);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Collects pegs whose GetRowsBelowDeathHeight is exactly 1. It returns null rather than an
    /// empty list when none match, so callers must check for null.
    /// </summary>
    public List<GameObject> GetPegFromTopRow()
    {
        var result = new List<GameObject>();
        for(var i = 0; i < m_pegs.Count; i++)
        {
            if(m_pegs[i].GetRowsBelowDeathHeight() == 1)
            {
                result.Add(m_pegs[i].gameObject);
            }
        }

        if(result.Count <= 0) 
        {
            return null;
        }

        return result;
    }
    /// <summary>
    /// Grid cell (column 4, row 1) where the first-time tutorial needs a peg;
    /// CreateInitalPegsForFTUE adds one there if the random layout left it empty.
    /// </summary>
    private const int TUT_PEG_POS_X = 4;
    private const int TUT_PEG_POS_Y = 1;

    /// <summary>
    /// The integer values match the level data's cellType, which is cast at the FORCE_FIELD check.
    /// The endless random draw picks from values 0 to 3, which depends on the four standard shapes
    /// coming first.
    /// </summary>
    public enum TypeOfPegs
    {
        ROUND               = 0,
        SQUARE              = 1,
        TRIANGLE            = 2,
        PENTAGON            = 3,
        SPINNING            = 4,
        SLOW                = 5,
        DEATH               = 6,
        SHRINK              = 7,
        FORCE_FIELD         = 8,
        NUM_TYPES,
    };

	/* Prefabs */

	[SerializeField] private GameObject m_prefabSpinningPeg    = null;
    [SerializeField] private GameObject m_prefabSlowPeg        = null;
    [SerializeField] private GameObject m_prefabDeathPeg       = null;
    [SerializeField] private GameObject m_prefabShrinkPeg      = null;
	[SerializeField] private GameObject m_prefabForcefield     = null;
	
	/* Member Variables */
	[SerializeField] private Transform m_pegContainer  = null;
	/// <summary>
	/// Number of rows spawned at start when there is no save state.
	/// </summary>
	[SerializeField] private int       m_startPegRows  = 0;
	/// <summary>
	/// Rounds of No Budge left. HandlePowerUpSelected sets it from the basket settings, and each
	/// endless StartNextRound decrements it by one.
	/// </summary>
	[SerializeField] private int       m_CurrentBudgeRound = 0;
    /// <summary>
    /// True while a No Budge round is being used. AddPegRows checks it before every spawn and move.
    /// </summary>
    private bool                       m_NoBudgeActive = false;

    /// <summary>
    /// Live pegs. PegKilled, RemovePegList and ClearPegsForGameOverContinue remove entries, while
    /// the Clear methods also destroy the GameObjects.
    /// </summary>
    private List<Peg> m_pegs;
    private List<Forcefield> m_forcefield;
    private int m_spawnPositionsIndex;
    /// <summary>
    /// Count of rows spawned since the last Reset, exposed through GetRowIndex.
    /// </summary>
    private int m_rowIndex;
    private bool m_isGameOver;
    private System.Random m_random;
    /// <summary>
    /// Column indices 0 to pegsInRow-1. They are shuffled for each row, and the first N entries are
    /// the columns that row uses.
    /// </summary>
    private List<int> m_spawnPositionsOrder;

    private long m_interstitialTimeStamp;
    private bool m_firstInterstitial = true;
	
	/// <summary>
	/// Fills the column order with each index once; for example pegsInRow 7 gives 0 to 6.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();

        m_pegs = new List<Peg>();
        m_forcefield = new List<Forcefield>();
        m_spawnPositionsOrder = new List<int>();
        m_random = new System.Random();

        var settings = ScriptableAccessor.Instance.m_pegSettings;
        for (var i = 0; i < settings.pegsInRow; i++)
        {
            m_spawnPositionsOrder.Add(i);
        }

        m_interstitialTimeStamp = Date.GetEpochTimeMills();
	}
	
	protected override void AddEventHandlers()
	{
		base.AddEventHandlers();

        // Each subscription is matched by an unsubscription in RemoveEventHandlers, so the
        // handlers stay balanced.
        GameEvents.PowerUpSelected += HandlePowerUpSelected;
        GameEvents.ChallengeGameOver += HandleChallengeGameOver;
        GameEvents.EndlessGameOver += HandleEndlessGameOver;
    }
	
	protected override void RemoveEventHandlers()
	{
		base.RemoveEventHandlers();

        GameEvents.PowerUpSelected -= HandlePowerUpSelected;
        GameEvents.ChallengeGameOver -= HandleChallengeGameOver;
        GameEvents.EndlessGameOver -= HandleEndlessGameOver;
    }

    public bool IsGameOver()
    {
        return m_isGameOver;
    }

    /// <summary>
    /// Only NO_BUDGE is handled here, and other power-ups fall through. Setting the counter means
    /// the next endless StartNextRound uses one No Budge round instead of advancing the pegs.
    /// </summary>
    public void HandlePowerUpSelected(GameManager.PowerUpType powerUp)
    {
        var gameSettings = PlinkoGameSettingsManager.Instance.GetGameSettings();
        switch (powerUp)
        {
            case GameManager.PowerUpType.NO_BUDGE:
                m_CurrentBudgeRound = gameSettings.basketSettings.noBudge;
                GameManager.Instance.SetCannonInteractionAllowed(true);
                AudioManager.Instance.PlayOneShot(AudioClips.P_NOBUDGE_EQUIPPED, (int)AudioRepetitionHandler.RepetitionTypes.NO_BUDGE, 1.0f);
                break;
        }
    }

	/// <summary>
	/// A save state takes priority. Without one, tutorial completion decides between the normal and
	/// the FTUE layout. After that, challenge mode only: levels 0 and 1 may show the challenge
	/// FTUE, and later levels may show a peg FTUE.
	/// </summary>
	public void Initialise(SaveState saveState)
    {
        if (saveState != null)
        {
            LoadFromSaveGame(saveState);
        }
        else 
        {
            //Initialise Pegs
            if (SaveHelpers.Instance.GetTutorialComplete())
            {
                CreateInitalPegs();
            }
            else
            {
                CreateInitalPegsForFTUE();
            }
        }

        if (GameManager.Instance.GetGameType() == GameManager.GameType.CHALLENGE)
        {
            if (LevelManager.Instance.GetCurrentLevel() <= 1)
            {
                var settings = PlinkoGameSettingsManager.Instance.GetGameSettings();
                if (settings.isChallengeMainGameMode)
                {
                    if (LevelManager.Instance.GetCurrentLevel() == 1 && SaveHelpers.Instance.GetHasSeenChallengeFTUE() == 1)
                    {
                        FTUEManager.Instance.CreateChallengeFTUE();
                    }
                }
                else
                {
                    // && binds tighter than ||, so this reads as (level 0 and flag 0) or (level 1
                    // and flag 1).
                    if (LevelManager.Instance.GetCurrentLevel() == 0 && SaveHelpers.Instance.GetHasSeenChallengeFTUE() == 0
                        || LevelManager.Instance.GetCurrentLevel() == 1 && SaveHelpers.Instance.GetHasSeenChallengeFTUE() == 1)
                    {
                        if(SaveHelpers.Instance.GetTutorialComplete())
                        {
                            FTUEManager.Instance.CreateChallengeFTUE();
                        }
                    }
                }
            }
            else
            {
                CheckPegFTUE();
            }
        }
    }

    /// <summary>
    /// Shows at most one tutorial. It picks the first peg, in list order, whose type has not been
    /// seen and is neither ROUND nor SQUARE. If there is none, it shows the forcefield tutorial
    /// when any forcefield exists and that tutorial has not been seen.
    /// </summary>
    private void CheckPegFTUE()
    {
        foreach(var peg in m_pegs)
        {
            var type = peg.GetPegType();
            if (!SaveHelpers.Instance.GetHasSeenPegFTUE(type))
            {
                if (type != TypeOfPegs.ROUND && type != TypeOfPegs.SQUARE)
                {
                    FTUEManager.Instance.CreatePegFTUE(type);
                    return;
                }
            }
        }

        // The type is fixed, so this loop only matters when at least one forcefield exists. On the
        // first pass it either shows the FTUE and returns, or finds it already seen.
        foreach (var peg in m_forcefield)
        {
            var type = TypeOfPegs.FORCE_FIELD;
            if (!SaveHelpers.Instance.GetHasSeenPegFTUE(type))
            {
                if (type != TypeOfPegs.ROUND && type != TypeOfPegs.SQUARE)
                {
                    FTUEManager.Instance.CreatePegFTUE(type);
                    return;
                }
            }
        }
    }

    /// <summary>
    /// Clears the game-over flag first, then removes the pegs at or past the death line.
    /// </summary>
    public void ContinueFromGameOver()
    {
        SetGameOver(false);
        ClearPegsForGameOverContinue();
    }

    /// <summary>
    /// Spawns the start rows, then makes sure a peg sits at the tutorial cell; canAdd goes false on
    /// the first match. Finally it starts the round.
    /// </summary>
    private void CreateInitalPegsForFTUE()
    {
        for (var i = 0; i < m_startPegRows; i++)
        {
            SpawnRow(i);
        }

        var canAdd = true;

        foreach (var peg in m_pegs)
        {
            if (peg.GetPosX() == TUT_PEG_POS_X && peg.GetPosY() == TUT_PEG_POS_Y && canAdd)
            {
                canAdd = false;
            }
        }

        if (canAdd)
        {
            CreatePeg(ScriptableAccessor.Instance.m_pegSettings.GetPositionForGrid(TUT_PEG_POS_X, TUT_PEG_POS_Y), TUT_PEG_POS_X, TUT_PEG_POS_Y);
        }
        GameManager.Instance.NextRoundStarted();
    }

	private void CreateInitalPegs()
	{
		for (var i = 0; i < m_startPegRows; i++)
		{
			SpawnRow(i);
		}

        GameManager.Instance.NextRoundStarted();
	}
	
	/// <summary>
	/// Resets the row counters and the static spinner count, then destroys every peg and
	/// forcefield.
	/// </summary>
	public void Reset()
    {
        m_rowIndex = 0;
        m_spawnPositionsIndex = 0;
        PegSpinner.Reset();
        ClearAllPegs();
        ClearAllForcefields();
    }

    private void ClearAllForcefields()
    {
        if (m_forcefield != null)
        {
            foreach (var forcefield in m_forcefield)
            {
                Destroy(forcefield.gameObject);
            }

            m_forcefield.Clear();
        }
    }

    private void ClearAllPegs()
    {
		if (m_pegs != null)
		{
			foreach (var peg in m_pegs)
			{
				// A destroyed Unity object compares equal to null, so pegs already destroyed are
				// skipped.
				if (peg.gameObject != null)
					Destroy(peg.gameObject);
			}
			
			m_pegs.Clear();
		}
    }

    /// <summary>
    /// Pegs one row or less from the death height are collected first and removed afterwards,
    /// because changing m_pegs inside its own foreach would throw. Only endless mode restarts the
    /// round here.
    /// </summary>
    private void ClearPegsForGameOverContinue()
    {
        var pegsToDestroy = new List<Peg>();
        if (m_pegs != null)
        {
            foreach (var peg in m_pegs)
            {
                if (peg.GetRowsBelowDeathHeight() <= 1)
                {
                    pegsToDestroy.Add(peg);
                }
            }
        }

        foreach (var peg in pegsToDestroy)
        {
            Destroy(peg.gameObject);
            m_pegs.Remove(peg);
        }

        GameManager.Instance.SetCannonInteractionAllowed(true);

        if ( GameManager.Instance.GetGameType() == GameManager.GameType.ENDLESS)
        {
            GameManager.Instance.NextRoundStarted();
        }
    }

    /// <summary>
    /// Shuffles the column order and gives the first pegsToSpawn columns a peg, so two pegs in a
    /// row never share a column. For example, order [3,0,5,…] with 2 pegs fills columns 3 and 0 at
    /// this row. A count larger than pegsInRow would index past the list.
    /// </summary>
    private void SpawnRow(int row)
    {
        m_spawnPositionsOrder.Shuffle();

        var pegsToSpawn = GetPegsToSpawn();
        for (var i = 0; i < pegsToSpawn; i++)
        {
            CreatePeg(GetSpawnPos(i, row), m_spawnPositionsOrder[i], row);
        }

        m_spawnPositionsIndex++;
        // Alternates the index between 0 and 1 on each row.
        if (m_spawnPositionsIndex > 1)
        {
            m_spawnPositionsIndex = 0;
        }

        m_rowIndex++;

        GetPegFromTopRow();
    }

    public int GetRowIndex()
    {
        return m_rowIndex;
    }

    /// <summary>
    /// True when every killable peg is already awaiting death, which includes an empty list. Pegs
    /// that are not killable are ignored.
    /// </summary>
    private bool AllKillablePegsDead()
    {
        foreach (var peg in m_pegs)
        {
            if (peg.IsKillable() && !peg.GetIsAwaitingDeath())
            {
                return false;
            }
        }

        return true;
    }

    public void SetGameOver(bool newGameOver)
    {
        m_isGameOver = newGameOver;
    }

    /// <summary>
    /// Waits 0.1 seconds of scaled time, then starts the next round.
    /// </summary>
    IEnumerator DelayToSave()
    {
        yield return new WaitForSeconds(0.1f);
        GameManager.Instance.NextRoundStarted();
    }

    public bool IsNoBudgeActive()
    {
        return m_NoBudgeActive;
    }

    /// <summary>
    /// Challenge mode: the game is lost if any peg is in the game-over zone while killable pegs
    /// remain. Otherwise the pegs get a near-death check and then move up. The cannon is allowed
    /// only while killable pegs remain. Endless mode: a pending No Budge round freezes the pegs and
    /// returns. Otherwise it may award a power-up, offer a resurrection, or add rows.
    /// </summary>
    public void StartNextRound()
    {
        if (GameManager.Instance.GetGameType() == GameManager.GameType.CHALLENGE)
        {
            if (!m_isGameOver)
            {
                var anyPegInGameOver = AnyPegsInGameOver();
                var allKillablePegsDead = AllKillablePegsDead();
                if (anyPegInGameOver == true && allKillablePegsDead == false)
                {
                    m_isGameOver = true;
                    GameManager.Instance.GameOverChallengeMode(false);
                    return;
                }

                CheckNearDeath();

                if (AllKillablePegsDead())
                {
                    GameManager.Instance.SetCannonInteractionAllowed(false);
                }
                else
                {
                    GameManager.Instance.SetCannonInteractionAllowed(true);
                }

                if (!m_isGameOver)
                {
                    MoveAllPegsUp(false);
                    StartCoroutine(DelayToSave());
                }
            }
        }
        else if (GameManager.Instance.GetGameType() == GameManager.GameType.ENDLESS)
        {
            // Each call while the counter is above 0 uses one round and keeps the flag true. For
            // example, with a counter of 2, two rounds are frozen, and the third clears the flag
            // and carries on.
            if (m_CurrentBudgeRound > 0)
            {
                m_CurrentBudgeRound--;
                m_NoBudgeActive = true;
                SendBudgeToPegs();
                AudioManager.Instance.PlayOneShot(AudioClips.P_NOBUDGE_PEGJAMMED, (int)AudioRepetitionHandler.RepetitionTypes.NO_BUDGE, 1.0f);
                GameManager.Instance.SetCannonInteractionAllowed(true);
                return;
            }

            m_NoBudgeActive = false;
            var alwaysOn = GameManager.Instance.IsPowerUpAlwaysOn() && GameManager.Instance.GetGameType() == GameManager.GameType.ENDLESS;

            if(alwaysOn && GameManager.Instance.CanShowPowerUpButton())
            {
                GameEvents.SendPowerUpWonEvent();
            }

            if (AnyPegsInGameOver())
            {
                // Only while the stored count is 0 or 1 does the resurrection UI show, with the
                // cannon blocked. From 2 on, the game ends and GameOverNotResurrection resets the
                // count to 0.
                var resurrectionCount = PlayerPrefs.GetInt("ResurrectionNum");
                if(resurrectionCount < 2)
                {
                    CanResurrectionUI.Instance().SetActivity(true);
                    GameManager.Instance.SetCannonInteractionAllowed(false);
                }
                else
                {
                    GameOverNotResurrection();
                }
            }
            else
            {
                var round = GameManager.Instance.GetRoundNumber();
                var endlessNum = PlayerPrefs.GetInt("_EndlessNumber");
                // Shows the endless tutorial only when the stored endless number is 0 and this is
                // round 1; the cannon stays blocked while it is shown.
                if (GameManager.Instance.GetGameType() == GameManager.GameType.ENDLESS && endlessNum == 0 && round == 1)
                {
                    FTUEManager.Instance.CreateEndlessFTUE(1);
                    GameManager.Instance.SetCannonInteractionAllowed(false);
                }
                else
                {
                    GameManager.Instance.SetCannonInteractionAllowed(true);
                }

                // Rows added depend on the tallest peg: height 0 adds 3, height 1 adds 2, height 2
                // or more adds 1, and an empty board adds 4.
                if (m_pegs.Count > 0)
                {
                    int maxPegHeight = GetMaxPegHeight();
                    if (maxPegHeight < 2)
                    {
                        if (maxPegHeight == 0)
                        {
                            StartCoroutine(AddPegRows(3));
                        }
                        if (maxPegHeight == 1)
                        {
                            StartCoroutine(AddPegRows(2));
                        }
                    }
                    else
                    {
                        StartCoroutine(AddPegRows(1));
                    }
                }
                else
                {
                    StartCoroutine(AddPegRows(4));
                }
            }
        }
    }

    /// <summary>
    /// Highest saved peg height, starting from 0, so an empty list or all-negative heights give 0.
    /// </summary>
    private int GetMaxPegHeight()
    {
        int maxPegHeight = 0;
        for (int i = 0; i < m_pegs.Count; i++)
        {
            if(maxPegHeight < m_pegs[i].GetSaveStatePegHeight)
            {
                maxPegHeight = m_pegs[i].GetSaveStatePegHeight;
            }
        }
        return maxPegHeight;
    }

    /// <summary>
    /// Adds up to four rows. Each step starts a spawn coroutine, which waits 0.1 seconds before
    /// spawning at row 0, and moves the existing pegs up at once. Steps are 0.1 seconds apart, and
    /// a rowCount above 4 acts as 4. No Budge is checked again at each step. Each spawn also calls
    /// NextRoundStarted, so rowCount 3 calls it three times.
    /// </summary>
    IEnumerator AddPegRows(int rowCount)
    {
        if(rowCount > 0)
        {
            if(!m_NoBudgeActive)
            {
                StartCoroutine(DelayToSpawnNextLevelRow());
            }

            if (!m_NoBudgeActive)
            {
                MoveAllPegsUp(false);
            }
        }

        if (rowCount > 1)
        {
            yield return new WaitForSeconds(0.1f);
            if (!m_NoBudgeActive)
            {
                StartCoroutine(DelayToSpawnNextLevelRow());
            }

            if (!m_NoBudgeActive)
            {
                MoveAllPegsUp(false);
            }
        }

        if(rowCount > 2)
        {
            yield return new WaitForSeconds(0.1f);
            if (!m_NoBudgeActive)
            {
                StartCoroutine(DelayToSpawnNextLevelRow());
            }

            if (!m_NoBudgeActive)
            {
                MoveAllPegsUp(false);
            }
        }

        if(rowCount > 3)
        {
            yield return new WaitForSeconds(0.1f);
            if (!m_NoBudgeActive)
            {
                StartCoroutine(DelayToSpawnNextLevelRow());
            }

            if (!m_NoBudgeActive)
            {
                MoveAllPegsUp(false);
            }
        }
    }

    /// <summary>
    /// Resets the resurrection count for the next game, then ends this one.
    /// </summary>
    public void GameOverNotResurrection()
    {
        PlayerPrefs.SetInt("ResurrectionNum", 0);
        m_isGameOver = true;
        GameManager.Instance.GameOver();
    }

    /// <summary>
    /// Increments the stored count and releases the pegs held by forcefields. It then moves every
    /// peg down one step and drops pegs with a negative height from the list. Last, it shifts the
    /// forcefields and captures pegs again at their new cells.
    /// </summary>
    public void GameOverResurrection()
    {

        var resurrectionCount = PlayerPrefs.GetInt("ResurrectionNum");
        resurrectionCount = resurrectionCount + 1;
        PlayerPrefs.SetInt("ResurrectionNum", resurrectionCount);

        GameManager.Instance.SetCannonInteractionAllowed(true);

        ClearPegsInForceFields();

        AudioManager.Instance.PlayOneShot(AudioClips.INGAME_PEGS_ADVANCE, (int)AudioRepetitionHandler.RepetitionTypes.PEG_ADVANCE, 1.0f);

        foreach (var peg in m_pegs)
        {
            peg.MoveDown();
        }

        RemovePegList();

        MoveForcefields();
        CheckPegsInForceFields();

        GameManager.Instance.NextRoundStarted();
    }

    private void StartGameOverSequence()
    {
        foreach (var peg in m_pegs)
        {
            peg.StartGameOverFall();
        }
    }

    /// <summary>
    /// The fall sequence runs only when the challenge was lost.
    /// </summary>
    private void HandleChallengeGameOver(bool win)
    {
        if (!win)
        {
            StartGameOverSequence();
        }
    }

    private void HandleEndlessGameOver()
    {
        StartGameOverSequence();
    }

    public bool AnyPegsInGameOver()
    {
        foreach (var peg in m_pegs)
        {
            if (peg.GetInGameOver())
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// New rows always enter at grid row 0, and the round is restarted after each one.
    /// </summary>
    IEnumerator DelayToSpawnNextLevelRow()
    {
        yield return new WaitForSeconds(0.1f);
        SpawnRow(0);
        GameManager.Instance.NextRoundStarted();
    }

    private int GetPegsToSpawn()
    {
        var gameSettings = PlinkoGameSettingsManager.Instance.GetGameSettings();
        return gameSettings.pegSpawnSettings.GetPegsToSpawn();
    }

    /// <summary>
    /// Maps the index-th entry of the shuffled order to its grid column.
    /// </summary>
    private Vector3 GetSpawnPos(int index, int y)
    {
        var xIndex = m_spawnPositionsOrder[index];
        return ScriptableAccessor.Instance.m_pegSettings.GetPositionForGrid(xIndex, y);
    }

    /// <summary>
    /// The peg value comes from the spawn settings for the current round number.
    /// </summary>
    private int GetPegValue()
    {
        var gameSettings = PlinkoGameSettingsManager.Instance.GetGameSettings();
        return gameSettings.pegSpawnSettings.GetPegValue(GameManager.Instance.GetRoundNumber());
    }

    /// <summary>
    /// The upper bound of Random.Next is exclusive. Below round 40 the shape is ROUND or SQUARE,
    /// rounds 40 to 69 add TRIANGLE, and from round 70 PENTAGON is added. For example, round 55
    /// draws from 0, 1 or 2. Standard shapes get a random visual variant.
    /// </summary>
    private GameObject GetPegPrefabTypeEndless(out TypeOfPegs pegType)
    {
        var round = GameManager.Instance.GetRoundNumber();
        TypeOfPegs type;

        if(round < 40)
        {
            type = (TypeOfPegs)m_random.Next(0, 2);
        }
        else if(round >= 40 && round < 70)
        {
            type = (TypeOfPegs)m_random.Next(0, 3);
        }
        else
        {
            type = (TypeOfPegs)m_random.Next(0, 4);
        }
        switch (type)
        {
            case TypeOfPegs.ROUND:
                pegType = TypeOfPegs.ROUND;
                return ScriptableAccessor.Instance.m_pegSettings.GetRandomStandardRoundPeg();
            case TypeOfPegs.SQUARE:
                pegType = TypeOfPegs.SQUARE;
                return ScriptableAccessor.Instance.m_pegSettings.GetRandomStandardSquarePeg();
            case TypeOfPegs.TRIANGLE:
                pegType = TypeOfPegs.TRIANGLE;
                return ScriptableAccessor.Instance.m_pegSettings.GetRandomStandardTrianglePeg();
            case TypeOfPegs.PENTAGON:
                pegType = TypeOfPegs.PENTAGON;
                return ScriptableAccessor.Instance.m_pegSettings.GetRandomStandardPentagonPeg();
        }

        pegType = TypeOfPegs.ROUND;
        return ScriptableAccessor.Instance.m_pegSettings.GetRandomStandardRoundPeg();
    }

    /// <summary>
    /// Maps a saved type to its prefab. Standard shapes get a random variant, special types use the
    /// serialized prefabs, and any other value falls back to a round peg.
    /// </summary>
    private GameObject GetPegPrefabType(Peg.SaveState pegState)
    {
        switch (pegState.m_pegType)
        {
            case TypeOfPegs.SPINNING:
                return m_prefabSpinningPeg;
            case TypeOfPegs.ROUND:
                return ScriptableAccessor.Instance.m_pegSettings.GetRandomStandardRoundPeg();
            case TypeOfPegs.SQUARE:
                return ScriptableAccessor.Instance.m_pegSettings.GetRandomStandardSquarePeg();
            case TypeOfPegs.TRIANGLE:
                return ScriptableAccessor.Instance.m_pegSettings.GetRandomStandardTrianglePeg();
            case TypeOfPegs.PENTAGON:
                return ScriptableAccessor.Instance.m_pegSettings.GetRandomStandardPentagonPeg();
            case TypeOfPegs.SLOW:
                return m_prefabSlowPeg;
            case TypeOfPegs.DEATH:
                return m_prefabDeathPeg;
            case TypeOfPegs.SHRINK:
                return m_prefabShrinkPeg;
            case TypeOfPegs.FORCE_FIELD:
                return m_prefabForcefield;
        }

        return ScriptableAccessor.Instance.m_pegSettings.GetRandomStandardRoundPeg();
    }

    /// <summary>
    /// The shape is always drawn by GetPegPrefabTypeEndless, whatever the game mode. The peg is set
    /// up with the round-based value, its grid indices and this object as its delegate.
    /// </summary>
    private void CreatePeg(Vector3 positon, int posX, int posY)
    {
        TypeOfPegs type;
        var pegNode = GameObject.Instantiate(GetPegPrefabTypeEndless(out type));
        // Passing false keeps the local transform, and the world position is then set explicitly.
        pegNode.transform.SetParent(m_pegContainer, false);
        pegNode.transform.position = positon;

        var peg = pegNode.GetComponent<Peg>();
        var pegValue = GetPegValue();
        if (peg != null)
            peg.Initialse(pegValue, 0, posX, posY, this, 0.0f, 0, type);

        m_pegs.Add(peg);
    }

    /// <summary>
    /// Places the peg from its saved column and height. It is added to the list only when it has a
    /// Peg component.
    /// </summary>
    private void CreatePegFromLoad(Peg.SaveState pegSaveState)
    {
        var pegNode = GameObject.Instantiate(GetPegPrefabType(pegSaveState));
        pegNode.transform.SetParent(m_pegContainer, false);
        var position = ScriptableAccessor.Instance.m_pegSettings.GetPositionForGrid(pegSaveState.m_pegX, pegSaveState.m_pegHeight);
        pegNode.transform.position = position;

        var peg = pegNode.GetComponent<Peg>();
        if (peg != null)
        {
            peg.Initialse(pegSaveState, this);
            m_pegs.Add(peg);
        }
    }

    private void CreateForceFieldFromLoad(Forcefield.SaveState forceFieldSaveState)
    {
        var pegNode = GameObject.Instantiate(m_prefabForcefield);
        pegNode.transform.SetParent(m_pegContainer, false);
        var position = ScriptableAccessor.Instance.m_pegSettings.GetPositionForGrid(forceFieldSaveState.m_pegX, forceFieldSaveState.m_pegHeight);
        pegNode.transform.position = position;

        var forceField = pegNode.GetComponent<Forcefield>();
        if (forceField != null)
        {
            forceField.Initialise(forceFieldSaveState);
            m_forcefield.Add(forceField);
        }
    }

    /// <summary>
    /// Releases forcefield captures before moving, so that they are judged again at the new
    /// positions. It then drops pegs below height 0 from the list, shifts the forcefields and
    /// captures again. Passing instant skips the advance sound.
    /// </summary>
    private void MoveAllPegsUp(bool instant)
    {
        ClearPegsInForceFields();

        if (!instant)
        {
            AudioManager.Instance.PlayOneShot(AudioClips.INGAME_PEGS_ADVANCE, (int)AudioRepetitionHandler.RepetitionTypes.PEG_ADVANCE, 1.0f);
        }

        foreach (var peg in m_pegs)
        {
            peg.MoveUp(instant);
        }




        RemovePegList();
        MoveForcefields();
        CheckPegsInForceFields();
    }

    /// <summary>
    /// Walks backwards so that removing an entry does not skip the next one. It only takes pegs off
    /// the list.
    /// </summary>
    public void RemovePegList()
    {
        for (int i = m_pegs.Count - 1; i >= 0; i--)
        {
            if (m_pegs[i].GetSaveState().m_pegHeight < 0)
            {
                m_pegs.Remove(m_pegs[i]);
            }
        }
    }

    private void MoveForcefields()
    {
        foreach (var forcefield in m_forcefield)
        {
            forcefield.Shift();
        }
    }

    /// <summary>
    /// For each forcefield, the first peg in list order on the same grid cell is captured and loses
    /// collision. A forcefield that already holds a peg keeps it.
    /// </summary>
    private void CheckPegsInForceFields()
    {
        for (var i = 0; i < m_forcefield.Count; i++)
        {
            for (var j = 0; j < m_pegs.Count; j++)
            {
                if (m_forcefield[i].GetGridPosX() == m_pegs[j].GetPosX() && m_forcefield[i].GetGridPosY() == m_pegs[j].GetPosY())
                {
                    if (!m_forcefield[i].PegInside())
                    {
                        m_forcefield[i].SetPegInside(m_pegs[j]);
                        m_pegs[j].EnableColision(false);
                    }
                }
            }
        }
    }

    /// <summary>
    /// The Unity bool test skips a held peg that has been destroyed. Collision is restored before
    /// the slot is emptied.
    /// </summary>
    private void ClearPegsInForceFields()
    {
        for (var i = 0; i < m_forcefield.Count; i++)
        {
            if (m_forcefield[i].PegInside())
            {
                var peg = m_forcefield[i].GetPegInside();

                if (peg)
                {
                    peg.EnableColision(true);
                    m_forcefield[i].SetPegInside(null);
                }
            }
        }
    }

    private void CheckNearDeath()
    {
        foreach (var peg in m_pegs)
        {
            peg.CheckForNearDeath();
        }
    }

    private void SendBudgeToPegs()
    {
        foreach (var peg in m_pegs)
        {
            peg.NoBudge();
        }
    }

    private void MoveAllPegsDown()
    {
        foreach (var peg in m_pegs)
        {
            peg.MoveDown();
        }
    }

    public int GetNumberOfPegs()
    {
        // Returns 0 when the list does not exist.
        return m_pegs != null ? m_pegs.Count : 0;
    }

    public int GetTotalValueOfAllPegs()
    {
        var totalValue = 0;

        foreach (var peg in m_pegs)
        {
            totalValue += peg.GetValue();
        }

        return totalValue;
    }

    /// <summary>
    /// Delegate callback that destroys the GameObject; the list entry was already removed in
    /// PegKilled.
    /// </summary>
    public void PegDeathAnimationFinished(Peg peg)
    {
        Destroy(peg.gameObject);
    }

    /// <summary>
    /// In challenge mode, removing the last killable peg that is not awaiting death ends the game
    /// as a win. Setting the flag first stops a second report.
    /// </summary>
    public void PegKilled(Peg peg)
    {
        m_pegs.Remove(peg);

        if (!m_isGameOver && GameManager.Instance.GetGameType() == GameManager.GameType.CHALLENGE)
        {
            if (AllKillablePegsDead())
            {
                m_isGameOver = true;
                GameManager.Instance.GameOverChallengeMode(true);
                return;
            }
        }
    }

    /// <summary>
    /// Pegs awaiting death are left out, so they do not come back on load. Every forcefield is
    /// saved.
    /// </summary>
    public SaveState GenerateSaveState()
    {
        var pegSaveList = new List<Peg.SaveState>();

        foreach (var peg in m_pegs)
        {
            if (!peg.GetIsAwaitingDeath())
                pegSaveList.Add(peg.GetSaveState());
        }

        var forceFieldSaveList = new List<Forcefield.SaveState>();
        foreach (var forceField in m_forcefield)
        {
            {
                forceFieldSaveList.Add(forceField.GetSaveState());
            }
        }

        var saveState = new SaveState()
        {
            pegSaveSaveList = pegSaveList,
            forceFieldSaveSaveList = forceFieldSaveList,
        };

        return saveState;
    }

    /// <summary>
    /// Pegs are created before forcefields, so the final capture pass can find them.
    /// </summary>
    private void LoadFromSaveGame(SaveState saveState)
    {
        foreach (var pegSaveState in saveState.pegSaveSaveList)
        {
            CreatePegFromLoad(pegSaveState);
        }

        foreach (var forceFieldsaveState in saveState.forceFieldSaveSaveList)
        {
            CreateForceFieldFromLoad(forceFieldsaveState);
        }

        CheckPegsInForceFields();
    }
}
