/*
 * Forwards payment and lifecycle calls to a native Android payment class. Init must run first. It
 * makes sure a persistent GameObject carrying a Payment component exists, loads the config asset,
 * then passes the current activity with the pay app and session ids to the Java init. Every later
 * call reaches the same cached Java class only on Android. Elsewhere these calls do nothing, and
 * NeedExit returns false.
 */
using System;
using UnityEngine;

public class Payment : MonoBehaviour {
    private static MediationConfiguration config = new MediationConfiguration();

    /// <summary>
    /// CreateDelegateObj uses this name both to look up and to create the single persistent object.
    /// </summary>
    private const string OBJ_NAME = "PAYMENT_UNDESTROY_GAMEOBJECT";

    //支付
    private static AndroidJavaClass payUnityWrapper;
    private static AndroidJavaClass unityPlayer;

    private static AndroidJavaClass getPayUnityWrapper()
    {
        if (payUnityWrapper == null)
        {
            payUnityWrapper = new AndroidJavaClass("com.easy.pay.PayUnityWrapper");
        }
        return payUnityWrapper;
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

    /// <summary>
    /// The object is looked up by name first, so repeated Init calls keep one instance.
    /// DontDestroyOnLoad keeps it alive across scene loads.
    /// </summary>
    private static void CreateDelegateObj()
    {
        GameObject obj = GameObject.Find(OBJ_NAME);
        if (obj == null)
        {
            obj = new GameObject(OBJ_NAME);
            obj.AddComponent<Payment>();
            GameObject.DontDestroyOnLoad(obj);
        }
    }
    private static void GetProjectConfig(string assetpath){
        config = Resources.Load<MediationConfiguration>(assetpath);

        if (config == null)
        {
            throw new SystemException("Failed to load project config file:" + assetpath);
        }
    }
    public static void Init(string assetpath)
    {
        CreateDelegateObj();
        // The delegate object is created before the config load. It therefore still exists if the
        // load throws.
        GetProjectConfig(assetpath);

        if (Application.platform == RuntimePlatform.Android)
        {
            AndroidJavaObject jo = getUnityPlayer().GetStatic<AndroidJavaObject>("currentActivity");

            getPayUnityWrapper().CallStatic("init", jo, config.Pay_App_Id, config.Pay_Session_Id);
        }
    }

    public static void DoPause()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            getPayUnityWrapper().CallStatic("doPause");
        }
    }

    public static void Pause()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            getPayUnityWrapper().CallStatic("pause");
        }
    }

    public static void Resume()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            getPayUnityWrapper().CallStatic("resume");
        }
    }

    public static bool NeedExit()
    {
        // This stays false on any platform other than Android.
        bool result = false;
        if (Application.platform == RuntimePlatform.Android)
        {
            result = getPayUnityWrapper().CallStatic<bool>("needExit");
        }

        return result;
    }

    public static void Exit()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            getPayUnityWrapper().CallStatic("exit");
        }
    }
}
