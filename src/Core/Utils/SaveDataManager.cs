/*
 * Stores typed settings in buckets that each save to one PlayerPrefs string. Init creates the
 * buckets. Each bucket may claim keys, and any key no bucket claims goes to the default bucket.
 * Reads and writes pass through the static Get and Set, which pick the bucket by the main key and
 * store the value under the key plus the sub-key. PlayerPrefs is written to disk on pause and on
 * quit.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Core.Utils
{
    public class SaveDataManager : MonoSingleton<SaveDataManager>
    {
        readonly Dictionary<string, BucketBase> m_keyBucketDict = new Dictionary<string, BucketBase>();
        BucketBase m_defaultBucket;

        protected override void Init()
        {
            CreateBuckets();
        }

        /// <summary>
        /// Only the first bucket is the default. Subclasses can override this to build other
        /// buckets.
        /// </summary>
        protected virtual void CreateBuckets()
        {
            AddBucket(new BucketDefault(), true);
            AddBucket(new BucketThemeManager(), false);
            AddBucket(new BucketHaptic(), false);
        }

        protected void AddBucket(BucketBase bucket, bool isDefault)
        {
            // Keys are claimed before loading, and a key claimed twice goes to the last bucket
            // that claims it.
            bucket.AddKeys(m_keyBucketDict);
            bucket.Load();
            if (isDefault)
            {
                m_defaultBucket = bucket;
            }
        }

        protected virtual void OnApplicationPause(bool pause)
        {
            if (pause)
            {
                PlayerPrefs.Save();
            }
        }

        protected virtual void OnApplicationQuit()
        {
            PlayerPrefs.Save();
        }

        /// <summary>
        /// The bucket is picked by key alone, but the stored name adds the sub-key. For example key
        /// "level" with sub-key "3" is routed by "level" and saved as "level3".
        /// </summary>
        static object Get(string key, string subKey = "")
        {
            BucketBase bucket;
            SaveDataManager manager = Instance;
            return (manager.m_keyBucketDict.TryGetValue(key, out bucket) ? bucket : manager.m_defaultBucket).Get(key + subKey);
        }

        static void Set(string key, string subKey, object value)
        {
            BucketBase bucket;
            SaveDataManager manager = Instance;
            (manager.m_keyBucketDict.TryGetValue(key, out bucket) ? bucket : manager.m_defaultBucket).Set(key + subKey, value);
        }

        public static int GetInt(string key, int defaultValue) { return GetInt(key, "", defaultValue); }
        public static int GetInt(string key, string subKey, int defaultValue)
        {
            object value = Get(key, subKey);
            // Convert is needed because decoded JSON numbers come back as long, or double for
            // fractions.
            return value == null ? defaultValue : Convert.ToInt32(value);
        }
        public static void SetInt(string key, int value) { Set(key, "", value); }
        public static void SetInt(string key, string subKey, int value) { Set(key, subKey, value); }

        public static bool GetBool(string key, bool defaultValue) { return GetBool(key, "", defaultValue); }
        public static bool GetBool(string key, string subKey, bool defaultValue)
        {
            object value = Get(key, subKey);
            return value == null ? defaultValue : Convert.ToBoolean(value);
        }
        public static void SetBool(string key, bool value) { Set(key, "", value); }
        public static void SetBool(string key, string subKey, bool value) { Set(key, subKey, value); }

        /// <summary>
        /// Long and string reads take no sub-key, so they only find values saved under the bare
        /// key.
        /// </summary>
        public static long GetLong(string key, long defaultValue)
        {
            object value = Get(key);
            return value == null ? defaultValue : Convert.ToInt64(value);
        }
        public static void SetLong(string key, long value) { Set(key, "", value); }

        public static string GetString(string key, string defaultValue)
        {
            object value = Get(key);
            return value == null ? defaultValue : value.ToString();
        }
        public static void SetString(string key, string value) { Set(key, "", value); }

        /// <summary>
        /// Saving null removes the key from its bucket, so later reads return the caller's default.
        /// </summary>
        public static void DeleteKey(string key) { Set(key, "", null); }
    }
}
