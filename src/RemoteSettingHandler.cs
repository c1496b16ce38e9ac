/*
 * Persistent component that relays Unity Remote Settings updates to the static
 * OnRemoteSettingsUpdated event. Each update starts a coroutine that raises the event one frame
 * later. The static getters return the supplied default when a key has no remote value.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RemoteSettingHandler : MonoBehaviour
{

    private void Awake()
    {
        // Surviving scene loads keeps the Updated subscription and its coroutines running.
        DontDestroyOnLoad(gameObject);
    }


    private void Start()
    {
        RemoteSettings.Updated += HandleRemoteSettings;
    }
    private void HandleRemoteSettings()
    {
        StartCoroutine(ExcuteUpdate());
    }

    IEnumerator ExcuteUpdate()
    {
        // Handlers run on the frame after the update, not inside the RemoteSettings callback.
        yield return null;
        if (OnRemoteSettingsUpdated != null)
        {
            OnRemoteSettingsUpdated.Invoke();
        }
    }

    public delegate void OnUpdated();
    public static event OnUpdated OnRemoteSettingsUpdated;


    public static int GetRemoteSettingINT(string key, int defult)
    {
        return RemoteSettings.GetInt(key, defult);
    }

    public static float GetRemoteSettingFLOAT(string key, float defult)
    {
        return RemoteSettings.GetFloat(key, defult);
    }


    public static string GetRemoteSettingSTRING(string key, string defult)
    {
        return RemoteSettings.GetString(key, defult);
    }

    public static bool GetRemoteSettingBOOL(string key, bool defult)
    {
        return RemoteSettings.GetBool(key, defult);
    }
}
