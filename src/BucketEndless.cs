/*
 * Save bucket for endless mode that routes the continue key, highest level, serialized saved
 * level, saved play duration and power-up use count here.
 */
using System.Collections.Generic;
using Core.Utils;
using UnityEngine;

public class BucketEndless : BucketBase
{
    const string BUCKET_KEY                     = "BUCKET_ENDLESS";

    public const string HIGHEST_LEVEL_STRING    = "KEY_HIGHEST_LEVEL";
    public const string ENDLESS_LEVEL_SAVE_KEY  = "ENDLESS_LEVEL_SAVE";
    public const string SESSION_SAVED_PLAYING_DURATION = "SESSION_SAVED_PLAYING_DURATION";
    public const string POWERUPS_USED_COUNT = "POWERUPS_USED_COUNT";

    /// <summary>
    /// Registered exactly as written, trailing underscore included, so any lookup has to use this
    /// same string.
    /// </summary>
    public const string USED_CONTINUE_STRING    = "Used_Continue_";

    public override string GetBucketKey()
    {
        return BUCKET_KEY;
    }

    public override void AddKeys(Dictionary<string, BucketBase> keyBucketDict)
    {
        base.AddKeys(keyBucketDict);

        // Registration order has no effect, because the dictionary is looked up only by key.
        keyBucketDict.Add(USED_CONTINUE_STRING, this);
        keyBucketDict.Add(HIGHEST_LEVEL_STRING, this);
        keyBucketDict.Add(ENDLESS_LEVEL_SAVE_KEY, this);
        keyBucketDict.Add(SESSION_SAVED_PLAYING_DURATION, this);
        keyBucketDict.Add(POWERUPS_USED_COUNT, this);
    }

}
