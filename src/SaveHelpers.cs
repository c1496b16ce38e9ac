/*
 * Wraps SaveDataManager with typed calls for the game's save keys. Each getter reads a key with a
 * first-launch default, and each setter writes it. Flags are stored as 0/1 ints, except audio
 * mute, which goes through GetBool and SetBool. The high-level and last-unlock setters only ever
 * raise the stored value. Peg and power-up tutorial flags use the enum name as a sub-key, so each
 * type is tracked separately.
 */
using System;
using Core.Utils;
using UnityEngine;

public class SaveHelpers : MonoSingleton<SaveHelpers>
{
    public enum ChallengeFTUEID
    {
        CHALLENGE_LEVEL_ONE,
        CHALLENGE_LEVEL_TWO,
        /// <summary>
        /// NUM is the count of the IDs above it, which is 2.
        /// </summary>
        NUM,
    }


    protected override void Awake()
    {
        base.Awake();
    }

    protected override void Init()
    {
    }


    protected override void OnDestroy()
    {
        base.OnDestroy();
    }

    //Endless

    public void ClearEndlessHighscore()
    {
        // After the delete, GetHighestEndlessLevel falls back to its default of 0.
        SaveDataManager.DeleteKey(BucketEndless.HIGHEST_LEVEL_STRING);
    }
    
    public int GetHighestEndlessLevel()
    {
        return SaveDataManager.GetInt(BucketEndless.HIGHEST_LEVEL_STRING, 0);
    }

    public void SetHighestEndlessLevel(int level)
    {
        // Only raises the stored value: with 12 stored, level 9 leaves 12, while level 15 writes
        // 15.
        if (level > SaveDataManager.GetInt(BucketEndless.HIGHEST_LEVEL_STRING, 0))
        {
            SaveDataManager.SetInt(BucketEndless.HIGHEST_LEVEL_STRING, level);
        }
    }

    //Challenge

    public int HighestChallengeLevel()
    {
        // Returns 1 when nothing is stored, while ChallengeCompleted reads the same key with a
        // default of 0. Completing level 1 writes 2 in either case.
        return SaveDataManager.GetInt(BucketChallenge.HIGHEST_CHALLENGE_LEVEL_STRING, 1);
    }

    public void ChallengeCompleted(int levelNumber)
    {
        int completedLevel = levelNumber + 1; //increment so it can be used for the +1 comparison
        // Completing level 3 stores 4, and only when 4 is higher than the saved value.
        if (completedLevel > SaveDataManager.GetInt(BucketChallenge.HIGHEST_CHALLENGE_LEVEL_STRING, 0))
        {
            SaveDataManager.SetInt(BucketChallenge.HIGHEST_CHALLENGE_LEVEL_STRING, completedLevel);
        }
    }

    public int GetLastViewedLevelUnlock()
    {
        // -1 means no unlock has been viewed yet, so any level of 0 or more counts as newer.
        return SaveDataManager.GetInt(BucketChallenge.LAST_UNLOCK_SEEN_STRING, -1);
    }

    public void SetLastViewedLevelUnlock(int level)
    {
        int currentValue = SaveDataManager.GetInt(BucketChallenge.LAST_UNLOCK_SEEN_STRING, -1);
        // Moves forward only: with 5 saved, viewing 3 is ignored.
        if(level > currentValue)
        {
            SaveDataManager.SetInt(BucketChallenge.LAST_UNLOCK_SEEN_STRING, level);
        }
    }

    public void ClearChallengeData()
    {
        // Resets to 1, the fresh-install value of HighestChallengeLevel; the last-unlock-seen and
        // times-beaten keys stay untouched.
        SaveDataManager.SetInt(BucketChallenge.HIGHEST_CHALLENGE_LEVEL_STRING, 1);
    }

    //Endless save levels

    public void PerformEndlessSaveLevel(string json)
    {
        // Stores the caller's JSON string as given, with no parsing here.
        SaveDataManager.SetString(BucketEndless.ENDLESS_LEVEL_SAVE_KEY, json);
    }

    public string GetEndlessSave()
    {
        // An empty string means there is no saved endless level.
        return SaveDataManager.GetString(BucketEndless.ENDLESS_LEVEL_SAVE_KEY, String.Empty);
    }

    public void ClearEndlessSaveLevel()
    {
        // Both basket counts go to -1 and the level JSON to empty, so GetEndlessSave then returns
        // the same value as when nothing was ever saved.
        SaveDataManager.SetInt(BucketBasket.BONUS_BASKET_BALL_COUNT, -1);
        SaveDataManager.SetInt(BucketBasket.NORMAL_BASKET_BALL_COUNT, -1);
        SaveDataManager.SetString(BucketEndless.ENDLESS_LEVEL_SAVE_KEY, String.Empty);
    }

    //FTUE

    public bool GetHasSeenPegFTUE(PegSpawner.TypeOfPegs peg)
    {
        // The peg's enum name is the sub-key, so each TypeOfPegs value has its own flag, and
        // renaming a member points it at a new, unset flag.
        return SaveDataManager.GetInt(BucketFtue.PEG_FTUE_STRING, peg.ToString(), 0) == 1;
    }

    public void SetViewedPegFTUE(PegSpawner.TypeOfPegs peg)
    {
        SaveDataManager.SetInt(BucketFtue.PEG_FTUE_STRING, peg.ToString(), 1);
    }

    public bool GetHasSeenPowerUpFTUE(GameManager.PowerUpType powerUp)
    {
        // Per-type flag, kept separate from the single general power-up tutorial flag read by the
        // parameterless overload.
        return SaveDataManager.GetInt(BucketFtue.POWER_UP_TYPE_FTUE_STRING, powerUp.ToString(), 0) == 1;
    }
    
    public void SetViewedPowerUpFTUE(GameManager.PowerUpType powerUp)
    {
        SaveDataManager.SetInt(BucketFtue.POWER_UP_TYPE_FTUE_STRING, powerUp.ToString(), 1);
    }
    
    public bool GetHasSeenBucketFTUE()
    {
        // Reads the basket FTUE key.
        return SaveDataManager.GetInt(BucketFtue.BASKET_FTUE_STRING, 0) == 1;
    }

    public void SetViewedBucketFTUE()
    {
        SaveDataManager.SetInt(BucketFtue.BASKET_FTUE_STRING, 1);
    }

    public int GetHasSeenChallengeFTUE()
    {
        // Returns a count, not a flag: each SetViewedChallengeFTUE call adds one, so a fresh value
        // goes 0, 1, 2.
        return SaveDataManager.GetInt(BucketFtue.CHALLENGE_FTUE_STRING, 0);
    }
    
    public void SetViewedChallengeFTUE()
    {
        // Reads the current count and writes it back plus one.
        SaveDataManager.SetInt(BucketFtue.CHALLENGE_FTUE_STRING, GetHasSeenChallengeFTUE() + 1);
    }

    public bool GetTutorialComplete()
    {
        return SaveDataManager.GetInt(BucketFtue.TUTORIAL_COMPLETE_STRING, 0) == 1;
    }

    public void SetTutorialComplete()
    {
        SaveDataManager.SetInt(BucketFtue.TUTORIAL_COMPLETE_STRING, 1);
    }

    public bool GetHasSeenDeathLineFTUE()
    {
        return SaveDataManager.GetInt(BucketFtue.DEATH_LINE_FTUE, 0) == 1;
    }

    public void SetHasSeenDeathLineFTUE()
    {
        SaveDataManager.SetInt(BucketFtue.DEATH_LINE_FTUE, 1);
    }

    public bool GetHasSeenPowerUpFTUE()
    {
        // Unlike the typed overload, reads the one shared power_up_tutorial flag.
        return SaveDataManager.GetInt(BucketFtue.POWER_UP_FTUE, 0) == 1;
    }

    public void SetHasSeenPowerUpFTUE()
    {
        SaveDataManager.SetInt(BucketFtue.POWER_UP_FTUE, 1);
    }

    //FB
    public bool GetIsFBBanned()
    {
        return SaveDataManager.GetInt(BucketFB.FB_BANNED_KEY, 0) == 1;
    }

    public void SetIsFBBanned(bool isBanned)
    {
        // Stores 1 or 0; any other stored int reads back as false.
        SaveDataManager.SetInt(BucketFB.FB_BANNED_KEY, isBanned == true ? 1 : 0);
    }

    public bool GetIsFBLoggedIn()
    {
        return SaveDataManager.GetInt(BucketFB.FB_LOGGED_IN_KEY, 0) == 1;
    }

    public void SetIsFBLoggedIn(bool isLoggedIn)
    {
        SaveDataManager.SetInt(BucketFB.FB_LOGGED_IN_KEY, isLoggedIn == true ? 1 : 0);        
    }

    //Audio
    public bool IsMuted()
    {
        // An unset value means not muted.
        return SaveDataManager.GetBool(BucketAudio.IS_MUTED_KEY, false);
    }
    public void SetIsMuted(bool isMuted)
    {
        SaveDataManager.SetBool(BucketAudio.IS_MUTED_KEY, isMuted);
    }
}
