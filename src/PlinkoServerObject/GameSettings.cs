/*
 * Serializable shapes for server-sent game settings: an interstitial show flag per location, store
 * links per platform that start out empty, and push-notification title and message with a time in
 * milliseconds.
 */
using System;

namespace PlinkoServerObject
{
    public class GameSettings
    {
        [Serializable]
        public class IntersitialLocation
        {
            public string location;
            public bool canShow;
        }

        [Serializable]
        public class Links
        {
            public string appstoreAmazonURL = string.Empty;
            public string appstoreIOSURL = string.Empty;
            public string appstoreAndroidURL = string.Empty;
            public string appstoreURL = string.Empty;
        }

        [Serializable]
        public class PushNotificationInfo
        {
            public long timeInMilliSeconds;
            public string title;
            public string message;
        }

    }
}
