/*
 * Keeps a list of challenge levels copied from a scriptable asset and the index of the level being
 * played, and works out XP awards from them. FetchLevels must run before GetLevels,
 * GetLevelFromIndex or AwardChallengeXP, since those read the list it builds. Challenge XP depends
 * on the saved highest challenge level; endless XP depends on the game settings' flag and
 * modifier.
 */
using System.Collections.Generic;
using Core.Utils;
using PlinkoServerObject;
using UnityEngine;

public class LevelManager : MonoSingleton<LevelManager>
{
    List<PlinkoServerObject.Level> m_levels;

    private int m_currentLevel;

    private LevelsScriptable m_levelScriptable;

    protected override void Init()
    {


    }


    public void FetchLevels(LevelsScriptable levelScriptable)
    {
        m_levelScriptable = levelScriptable;
        ProcessLevelsToList();
    }

    private void ProcessLevelsToList()
    {
        // Builds a new list from the asset's levels, so adding or removing entries here leaves the
        // asset's collection unchanged.
        m_levels = new List<PlinkoServerObject.Level>(m_levelScriptable.levels.levels);
    }


    public List<PlinkoServerObject.Level> GetLevels()
    {
        return m_levels;
    }

    public PlinkoServerObject.Level GetLevelFromIndex(int index)
    {
        return m_levels[index];
    }

    public bool GiveXPDuringGameplay()
    {
        PlinkoGameSettings settings = PlinkoGameSettingsManager.Instance.GetGameSettings();

        PlinkoGameSettings.EndlessXPLevelSettings endlessXPLevelSettings = settings.endlessXPLevelSettings;
        return endlessXPLevelSettings.giveXPPerLevel;
    }

    public int GetCurrentLevel()
    {
        return m_currentLevel;
    }

    public void SetCurrentLevel(int level)
    {
        m_currentLevel = level;
    }

    public int AwardChallengeXP()
    {
        if (!HasCompletedLevelPreviously())
        {
            // m_currentLevel indexes the list directly and must be in range, or the indexer
            // throws.
            PlinkoServerObject.Level level = m_levels[m_currentLevel];
            return level.xpEarned;
        }

        return 0;
    }

    public int AwardEndlessXP(int endlessLevel)
    {
        if (!LevelManager.Instance.GiveXPDuringGameplay())
        {
            PlinkoGameSettings settings = PlinkoGameSettingsManager.Instance.GetGameSettings();

            // XP is returned only when per-level gameplay XP is off; level 7 with modifier 1.5
            // gives ceil(10.5) = 11.
            return Mathf.CeilToInt(endlessLevel * settings.xpSystemSettings.xpModifier);
        }
        return 0;
    }

    public bool HasCompletedLevelPreviously()
    {
        int highestLevel = SaveHelpers.Instance.HighestChallengeLevel();
        int currentLevel = LevelManager.Instance.GetCurrentLevel();

        // The current index is zero-based, so index 2 with a saved highest of 4 gives 3 < 4, which
        // is true.
        if (currentLevel+1 < highestLevel)
        {
            return true;
        }
        return false;
    }

    public bool AllLevelsComplete()
    {
        // With 5 levels, index 4 or above counts as all complete; with an empty list, any
        // non-negative index does.
        if (LevelManager.Instance.GetCurrentLevel() >= LevelManager.Instance.GetLevels().Count - 1)
        {
            return true;
        }

        return false;
    }
}
