/*
 * Save bucket for social-login state: the logged-in and banned flags, plus the two country-code
 * strings, which are registered here as keys as well.
 */
using System.Collections.Generic;
using Core.Utils;

public class BucketFB : BucketBase
{
    const string BUCKET_KEY     = "BUCKET_FB";

    public const string FB_LOGGED_IN_KEY    = "fb_logged_in";
    public const string FB_BANNED_KEY       = "fb_banned";
    public const string CHINA_COUNTRY_CODE = "CN";
    public const string CHINA_COUNTRY_CODE_ALT = "CHN";

    public override string GetBucketKey()
    {
        return BUCKET_KEY;
    }

    public override void AddKeys(Dictionary<string, BucketBase> keyBucketDict)
    {
        base.AddKeys(keyBucketDict);

        keyBucketDict.Add(FB_LOGGED_IN_KEY, this);
        keyBucketDict.Add(FB_BANNED_KEY, this);
        keyBucketDict.Add(CHINA_COUNTRY_CODE, this);
        // Dictionary.Add throws ArgumentException on a duplicate key, so no other bucket may
        // register any of these strings.
        keyBucketDict.Add(CHINA_COUNTRY_CODE_ALT, this);
    }
}
