/*
 * Static entry points for vibration, game-center scores and ranks, iCloud storage, local and
 * remote notifications, and review requests. Every body is empty, so calls have no effect.
 * ReadiCloud always returns an empty string and HasNotificationByID always returns false.
 */
using UnityEngine;
using Core;

public class PlatformFunction
{
    public static void Vibrate(string msg)
    {
    }

    #region GameCenter
    public static void GameCenterLogin()
    {
    }

    public static void SendScore(int score, string rankName)
    {
    }

    public static void ShowRank(string rankName)
    {
    }
    #endregion

    #region LocalNotification
    public static void SaveiCloud(string data, string key)
    {
    }
    public static string ReadiCloud(string key)
    {
        return string.Empty;
    }

    public static void SetLocalNotification(string notification_id, string title, string body, string fireDate, int repeatUnit)
    {
    }

    public static bool HasNotificationByID(string notificationId)
    {
        return false;
    }

    public static void CancelNotification(string notificationId)
    {
    }

    public static void CancelAllNotification()
    {
    }
    #endregion

    #region Push Notification
    public static void RegisterRemoteNotification()
    {
    }
    #endregion

    #region Review App
    public static void RequestReview()
    {
    }

    #endregion
}
