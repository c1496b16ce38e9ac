/*
 * Save bucket for audio that registers the mute key, so SaveDataManager sends it to this bucket
 * under BUCKET_AUDIO.
 */
using System.Collections.Generic;
using Core.Utils;

public class BucketAudio : BucketBase
{
    const string BUCKET_KEY     = "BUCKET_AUDIO";

    public const string IS_MUTED_KEY = "IS_MUTED_KEY";

    public override string GetBucketKey()
    {
        return BUCKET_KEY;
    }

    public override void AddKeys(Dictionary<string, BucketBase> keyBucketDict)
    {
        base.AddKeys(keyBucketDict);

        keyBucketDict.Add(IS_MUTED_KEY, this);
    }
}
