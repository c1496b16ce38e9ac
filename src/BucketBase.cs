/*
 * Keeps a named set of saved values in one PlayerPrefs string under the bucket's key. Load reads
 * that JSON into a table, with unreadable or non-object text giving an empty one. Set writes the
 * whole table back each time. Load must run before Get or Set.
 */
using System.Collections;
using System.Collections.Generic;
using Core.Utils;
using UnityEngine;

public abstract class BucketBase
{
    Hashtable m_values;

    public abstract string GetBucketKey();

    public virtual void AddKeys(Dictionary<string, BucketBase> keyBucketDict) { }

    public virtual bool GetAllowsCloudSave()
    {
        return true;
    }

    public void Load()
    {
        m_values = JSON.JsonDecode(PlayerPrefs.GetString(GetBucketKey(), "{}")) as Hashtable ?? new Hashtable();
    }

    public object Get(string key)
    {
        return m_values[key];
    }

    public void Set(string key, object value)
    {
        if (value == null)
        {
            m_values.Remove(key);
        }
        else
        {
            m_values[key] = value;
        }
        PlayerPrefs.SetString(GetBucketKey(), JSON.JsonEncode(m_values));
    }
}
