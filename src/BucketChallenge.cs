/*
 * Save bucket for challenge progress that registers the highest-level, last-unlock-seen and
 * times-beaten keys, so reads and writes through SaveDataManager land here.
 */
using System.Collections.Generic;
using Core.Utils;

public class BucketChallenge : BucketBase
{
    const string BUCKET_KEY     = "BUCKET_CHALLENGE";

    /// <summary>
    /// The stored key is the string value, not the constant's name.
    /// </summary>
    public const string HIGHEST_CHALLENGE_LEVEL_STRING  = "HIGHEST_CHALLENGE_LEVEL";
    public const string LAST_UNLOCK_SEEN_STRING         = "LAST_UNLOCK_SEEN";
    public const string TIMES_BEATEN                    = "TIMES_BEATEN_CHALLENGES";
    
    public override string GetBucketKey()
    {
        return BUCKET_KEY;
    }

    public override void AddKeys(Dictionary<string, BucketBase> keyBucketDict)
    {
        base.AddKeys(keyBucketDict);

        keyBucketDict.Add(HIGHEST_CHALLENGE_LEVEL_STRING, this);
        keyBucketDict.Add(LAST_UNLOCK_SEEN_STRING, this);
        keyBucketDict.Add(TIMES_BEATEN, this);
    }
}
