/*
 * Save bucket for first-time-user-experience flags under BUCKET_FTUE. SaveHelpers reads and writes
 * them as ints where 1 means seen. The peg and power-up type flags share one key each and are
 * split per enum value by a sub-key.
 */
using System.Collections.Generic;
using Core.Utils;

public class BucketFtue : BucketBase
{
    const string BUCKET_KEY = "BUCKET_FTUE";    

    public const string BASKET_FTUE_STRING          = "basket_FTUE";
    public const string CHALLENGE_FTUE_STRING       = "challenge_FTUE";
    public const string PEG_FTUE_STRING             = "peg_FTUE";
    public const string POWER_UP_TYPE_FTUE_STRING   = "power_up_type_FTUE";
    public const string TUTORIAL_COMPLETE_STRING    = "tutorialComplete";
    public const string POWER_UP_FTUE               = "power_up_tutorial";
    public const string POWER_UP_NUM_USES           = "power_up_num_uses";
    /// <summary>
    /// Read and set by SaveHelpers GetHasSeenDeathLineFTUE and SetHasSeenDeathLineFTUE.
    /// </summary>
    public const string DEATH_LINE_FTUE             = "death_line_ftue";

    public override string GetBucketKey()
    {
        return BUCKET_KEY;
    }

    public override void AddKeys(Dictionary<string, BucketBase> keyBucketDict)
    {
        base.AddKeys(keyBucketDict);

        keyBucketDict.Add(BASKET_FTUE_STRING, this);
        keyBucketDict.Add(CHALLENGE_FTUE_STRING, this);
        keyBucketDict.Add(PEG_FTUE_STRING, this);
        // Registered in a different order from the declarations, which has no effect on dictionary
        // lookups.
        keyBucketDict.Add(TUTORIAL_COMPLETE_STRING, this);
        keyBucketDict.Add(POWER_UP_FTUE, this);
        keyBucketDict.Add(POWER_UP_TYPE_FTUE_STRING, this);
        keyBucketDict.Add(POWER_UP_NUM_USES, this);
        keyBucketDict.Add(DEATH_LINE_FTUE, this);
    }
}
