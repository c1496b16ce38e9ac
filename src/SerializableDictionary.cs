/*
 * Dictionary that Unity can serialize. Before serialization it copies its entries into parallel
 * key and value lists, and after deserialization it rebuilds itself from them.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;

[System.Serializable]
public class SerializableDictionary<TKey, TValue> : Dictionary<TKey, TValue>, ISerializationCallbackReceiver
{
    public List<TKey> _keys = new List<TKey>();
    public List<TValue> _values = new List<TValue>();

    public Dictionary<TKey, TValue> _myDictionary;

    public SerializableDictionary()
    {
        // This points at the instance itself, so both hooks act on this dictionary's own entries.
        _myDictionary = this;
    }

    public void OnBeforeSerialize()
    {
        _keys.Clear();
        _values.Clear();

        foreach (KeyValuePair<TKey, TValue> pair in _myDictionary)
        {
            _keys.Add(pair.Key);
            _values.Add(pair.Value);
        }
    }

    public void OnAfterDeserialize()
    {
        _myDictionary.Clear();
        // Entries pair up by index up to the shorter list; extra keys or values are dropped. A
        // duplicate key makes Add throw.
        int count = Math.Min(_keys.Count, _values.Count);
        for (int i = 0; i != count; ++i)
        {
            _myDictionary.Add(_keys[i], _values[i]);
        }
    }

    void OnGUI()
    {
        foreach (KeyValuePair<TKey, TValue> pair in _myDictionary)
        {
            GUILayout.Label("Key: " + pair.Key + " value: " + pair.Value);
        }
    }
}
