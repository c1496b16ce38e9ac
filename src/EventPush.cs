/*
 * Sends analytics events to native Android Java code and writes each event to the Unity log.
 * InitTD must run first. It loads a MediationConfiguration asset from Resources and passes the
 * current activity with the TD app id and channel to the Java init. The Java class handles are
 * created on first use and cached in static fields. On other platforms only the logging runs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class EventPush
{
    /// <summary>
    /// GetProjectConfig replaces this default instance with the loaded asset.
    /// </summary>
    private static MediationConfiguration config = new MediationConfiguration();
    private static AndroidJavaClass unityPlayer = null;
    private static AndroidJavaClass adEventReport = null;

    private static AndroidJavaClass getEventReport()
    {
        if (adEventReport == null)
        {
            adEventReport = new AndroidJavaClass("com.easy.event.EventReport");
        }
        return adEventReport;
    }

    private static AndroidJavaClass getUnityPlayer()
    {
        if (unityPlayer == null)
        {
            unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        }
        return unityPlayer;
    }

    private static AndroidJavaObject getCurrentActivity()
    {
        return getUnityPlayer().GetStatic<AndroidJavaObject>("currentActivity");
    }
    public static void InitTD(string assetPath)
    {
        GetProjectConfig(assetPath);
        if (Application.platform == RuntimePlatform.Android)
        {
            AndroidJavaObject jo = getUnityPlayer().GetStatic<AndroidJavaObject>("currentActivity");

            getEventReport().CallStatic("init", jo, config.TD_AppID, config.TD_Channel);
        }
    }

    public static void PushEvent(string key)
    {
        Debug.Log("event:" + key);
        if (Application.platform == RuntimePlatform.Android)
        {
            // Unlike PushEventWithLabel, this calls an instance method on the activity, not the
            // static EventReport class.
            getCurrentActivity().Call("pushEvent", key);
        }
    }

    /// <summary>
    /// The body is empty, so calls have no effect.
    /// </summary>
    public static void PushEventAdjust(string token)
    {
    }

    public static void trackRichEvent(string eventName, Dictionary<string, string> eventValues)
    {
    }

    public static void PushEventWithLabel(string key, string label)
    {
        Debug.Log("event:" + key + ",label:" + label);
        if (Application.platform == RuntimePlatform.Android)
        {
            getEventReport().CallStatic("pushEvent", key, label);
        }
    }

    public static void GetProjectConfig(string assetPath)
    {
        // If no asset exists at this Resources path, config is set to null and the exception
        // propagates out of InitTD before the Java init runs.
        config = Resources.Load<MediationConfiguration>(assetPath);
        if (config == null)
        {
            throw new SystemException("Failed to load project config file:" + assetPath);
        }
    }
}
