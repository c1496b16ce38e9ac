/*
 * The shape of the server's game settings document: store and share links, a save-sync flag,
 * acquisition-event thresholds, XP system tuning, giveaway IDs and push notifications. Nested
 * objects with initialisers start non-null on a new instance, while userAdquisitionEventsSettings
 * and the arrays start null.
 */
using Evrario;
using UnityEngine;

namespace LanneVik
{
	public class GameSettings : Evrario.ServerObjectDocument
	{
		[System.Serializable]
		public class Links
		{
			public string appstoreAmazonURL = string.Empty;
			public string appstoreIOSURL = string.Empty;
			public string appstoreAndroidURL = string.Empty;
			public string appstoreURL = string.Empty;
			public string shareLink = string.Empty;
		}

		public class SaveDataManagerSettings
		{
			public bool sendDataToServer = false;
		}

		public class UserAdquisitionsEventsSettings
		{
			public class UserAdquisitionEventData
			{
				public int Y;
				public int X;
			}


			public UserAdquisitionEventData YAdsClickedInXMilliseconds;
			public UserAdquisitionEventData YRewardAdsWatchedInXMilliseconds;
			public UserAdquisitionEventData YInterAdsWatchedInXMilliseconds;
			public UserAdquisitionEventData YAdsWatchedInXMilliseconds;
			public UserAdquisitionEventData YTimeSpentInXMilliseconds;
			public UserAdquisitionEventData YSessionsInXMilliseconds;
		}

		[System.Serializable]
		public class CustomiseCatergies
		{
			public string customiseCategories;
			public string customiseCategoriesLocalisationName;
		}


		/// <summary>
		/// XPManager matches levelNumber and falls back to the last array entry for unknown levels.
		/// A non-empty unlockClientIDOverride makes that item the level's first pick while it is
		/// still locked.
		/// </summary>
		[System.Serializable]
		public class XPLevelSettings
		{
			public int levelNumber;
			public int xpToComplete;
            public string unlockClientIDOverride;
			public CategoryChance[] categoryChance;
		}

		/// <summary>
		/// XPManager uses percentage as an integer weight among the categories that still hold
		/// locked items, so the values need not total 100.
		/// </summary>
		[System.Serializable]
		public class CategoryChance
		{
			public string category;
			public int percentage;
		}

        /// <summary>
        /// XPManager compares giveAwayID with each item group's objectID, and rateUs is the
        /// clientID of one item.
        /// </summary>
        [System.Serializable]
        public class XPGiveAways
        {
            public string rateUs;
            public string giveAwayID;
        }

        [System.Serializable]
		public class XPSystemSettings
		{
			public CustomiseCatergies[] customiseSettings;
			public XPLevelSettings[] xpLevelSettings;
			public float xpBarMaxWaitTime;
			public float xpBarValueToGivePerFrame;
			public float xpDoubleButtonShowPercentage;
			public bool xpSystemOn;
			public float xpModifier;
			public int delayLaterButtonForXLevels;
			public int forceFTUEAfterXLevels;
			public bool twoStageUnlockReroll;
			public bool watchVideoToEquip;
            
            /// <summary>
            /// Initialised so that the giveaway ID lookups can read through it on a newly built
            /// settings object.
            /// </summary>
            public XPGiveAways xpGiveAways = new XPGiveAways();
		}

		public string gameID;
		public string abGroup = "default";
		public PushNotificationInfo[] pushNotificationInfos;
		public PushNotificationInfo[] inProgressPushNotificationInfos;
		public Links links = new Links();
		public XPSystemSettings xpSystemSettings = new XPSystemSettings();
		public SaveDataManagerSettings saveDataManagerSettings = new SaveDataManagerSettings();

		public UserAdquisitionsEventsSettings userAdquisitionEventsSettings;
	}

	[System.Serializable]
	public class PushNotificationInfo : Evrario.ServerObjectDocument
	{
		public long timeInMilliSeconds;
		public string title;
		public string message;
    }
}
