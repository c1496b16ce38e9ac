/*
 * A save bucket keyed "BUCKET_HAPTIC_MANAGER" that registers the haptic_enabled key as its own.
 */
using System.Collections.Generic;

namespace Core
{
    public class BucketHaptic : BucketBase
    {
        private const string BUCKET_KEY = "BUCKET_HAPTIC_MANAGER";

        public const string HAPTIC_ENABLED = "haptic_enabled";

        /// <summary>
        /// The base keys are registered first. Dictionary.Add throws ArgumentException if another
        /// bucket has already registered "haptic_enabled".
        /// </summary>
        public override void AddKeys(Dictionary<string, BucketBase> keyBucketDict)
        {
            base.AddKeys(keyBucketDict);
            keyBucketDict.Add(HAPTIC_ENABLED, this);
        }

        public override string GetBucketKey()
        {
            return BUCKET_KEY;
        }
    }
}
