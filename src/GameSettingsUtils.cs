/*
 * Schedules local push notifications when the app goes to the background and cancels them when it
 * returns. On pause it reads the game settings and the endless save. If a save exists it queues
 * the in-progress notification set, otherwise the general set. On resume every pending local
 * notification is cleared.
 */
using Core;
using Core.Localisation;
using Core.Utils;
using UnityEngine;

public class GameSettingsUtils : Core.Utils.MonoSingleton<GameSettingsUtils>
{
	/// <summary>
	/// Nothing is set up here; settings are fetched fresh on each pause or resume.
	/// </summary>
	protected override void Init()
	{
	}

	/// <summary>
	/// Unity passes true when the app pauses and false when it resumes.
	/// </summary>
	public void OnApplicationPause(bool paused)
	{
		PlinkoServerObject.PlinkoGameSettings gameSettings = PlinkoGameSettingsManager.Instance.GetGameSettings();

        if (paused)
        {
            string endlessSave = Core.Utils.MonoSingleton<SaveHelpers>.Instance.GetEndlessSave();

			// A null or empty save string selects the general set rather than the in-progress set.
			if (!string.IsNullOrEmpty(endlessSave))
            {
                // A null array schedules nothing.
                if (gameSettings.inProgressPushNotificationInfos != null)
                {
					for (int i = 0; i < gameSettings.inProgressPushNotificationInfos.Length; i++)
					{
						// Each entry's title and message are resolved through TextManager before
						// scheduling, with its delay given in milliseconds.
						LocalPushNotification.SendLocalPushNotification(gameSettings.inProgressPushNotificationInfos[i].timeInMilliSeconds, TextManager.Get(gameSettings.inProgressPushNotificationInfos[i].title), TextManager.Get(gameSettings.inProgressPushNotificationInfos[i].message), string.Empty);
                    }
                }
            }
            else
            {
                if (gameSettings.pushNotificationInfos != null)
                {
					for (int i = 0; i < gameSettings.pushNotificationInfos.Length; i++)
					{
						LocalPushNotification.SendLocalPushNotification(gameSettings.pushNotificationInfos[i].timeInMilliSeconds, TextManager.Get(gameSettings.pushNotificationInfos[i].title), TextManager.Get(gameSettings.pushNotificationInfos[i].message), string.Empty);
                    }
                }
            }
        }
        else
        {
			// Clears the notifications queued at the last pause.
			LocalPushNotification.CancelAllLocalNotifications();
        }
	}
}
