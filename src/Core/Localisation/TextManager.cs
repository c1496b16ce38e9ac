/*
 * Looks texts up by key in a JSON table loaded from Resources on first use. A key with no string
 * entry, or a null key, returns the key itself. A missing or unreadable file gives an empty table.
 */
using System.Collections;
using Core.Utils;
using UnityEngine;

namespace Core.Localisation
{
    public static class TextManager
    {
        const string TEXTS_PATH = "Texts";

        static Hashtable s_texts;

        public static void Initialize()
        {
            TextAsset asset = Resources.Load<TextAsset>(TEXTS_PATH);
            s_texts = (asset != null ? JSON.JsonDecode(asset.text) as Hashtable : null) ?? new Hashtable();
        }

        public static string Get(string key)
        {
            if (s_texts == null)
            {
                Initialize();
            }
            return key != null && s_texts[key] is string text ? text : key;
        }
    }
}
