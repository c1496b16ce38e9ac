/*
 * A save bucket keyed "BUCKET_THEME_MANAGER" that owns the theme_save_data key and opts out of
 * cloud saving.
 */
using System.Collections.Generic;

namespace Core
{
    public class BucketThemeManager : BucketBase
    {
        private const string BUCKET_KEY = "BUCKET_THEME_MANAGER";

        public const string CURRENT_THEME_SAVE_DATA = "theme_save_data";

        public override string GetBucketKey()
        {
            return BUCKET_KEY;
        }

        /// <summary>
        /// Returning false keeps theme data out of cloud saves.
        /// </summary>
        public override bool GetAllowsCloudSave()
        {
            return false;
        }

        /// <summary>
        /// The base keys come first. A second registration of "theme_save_data" makes
        /// Dictionary.Add throw ArgumentException.
        /// </summary>
        public override void AddKeys(Dictionary<string, BucketBase> keyBucketDict)
        {
            base.AddKeys(keyBucketDict);
            keyBucketDict.Add(CURRENT_THEME_SAVE_DATA, this);
        }
    }

}
