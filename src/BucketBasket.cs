/*
 * Save bucket that maps the normal and bonus basket ball count keys here.
 * SaveHelpers.ClearEndlessSaveLevel resets both counts to -1.
 */
using System.Collections.Generic;
using Core.Utils;

public class BucketBasket : BucketBase
{
    const string BUCKET_KEY     = "BUCKET_BASKET";

    public const string NORMAL_BASKET_BALL_COUNT  = "NORMAL_BASKET_BALL_COUNT";
    public const string BONUS_BASKET_BALL_COUNT   = "BONUS_BASKET_BALL_COUNT";
    
    public override string GetBucketKey()
    {
        return BUCKET_KEY;
    }

    public override void AddKeys(Dictionary<string, BucketBase> keyBucketDict)
    {
        base.AddKeys(keyBucketDict);

        keyBucketDict.Add(NORMAL_BASKET_BALL_COUNT, this);
        keyBucketDict.Add(BONUS_BASKET_BALL_COUNT, this);
    }
}
