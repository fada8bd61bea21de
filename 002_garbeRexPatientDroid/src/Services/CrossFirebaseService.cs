/*
 * Sets up Firebase push notifications for Android through Plugin.FirebasePushNotification. On
 * Android 8 and later it names the default notification channel. It then installs
 * VoipPushNotificationHandler as the notification handler and defines two action categories. Last,
 * it initializes the manager with the application context, after the handler and channel settings
 * are already assigned.
 */
using System;
using System.Collections.Generic;
using Android.OS;
using garbeRex.Patient.DependencyServices;
using garbeRex.Patient.Droid.Services;
using Plugin.CurrentActivity;
using Plugin.FirebasePushNotification;
using Xamarin.Forms;

[assembly: Dependency(typeof(CrossFirebaseService))]

namespace garbeRex.Patient.Droid.Services
{
    public class CrossFirebaseService : ICrossFirebase
    {
        private const string DEFAULT_CHANNEL_ID = "DefaultChannel";
        private const string DEFAULT_CHANNEL_NAME = "General";

        public void Initialize()
        {
            // Notification channels exist only from Android 8 (API 26), so older versions skip the
            // channel names.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
            {
                FirebasePushNotificationManager.DefaultNotificationChannelId = DEFAULT_CHANNEL_ID;
                FirebasePushNotificationManager.DefaultNotificationChannelName = DEFAULT_CHANNEL_NAME;
            }

            CrossFirebasePushNotification.Current.NotificationHandler = new VoipPushNotificationHandler();

            bool autoRegistration = false;
            var context = CrossCurrentActivity.Current.AppContext;

            // "message" notifications offer Reply and Forward, and "request" notifications offer
            // Accept and Reject. The last argument of each action is its icon name, which is empty
            // for the message actions.
            NotificationUserCategory[] categories =
            {
                new NotificationUserCategory("message", new List<NotificationUserAction>
                {
                    new NotificationUserAction ("Reply", "Reply", NotificationActionType.Foreground, String.Empty),
                    new NotificationUserAction ("Forward", "Forward", NotificationActionType.Foreground, String.Empty)
                }, NotificationCategoryType.Default),
                new NotificationUserCategory("request", new List<NotificationUserAction>
                {
                    new NotificationUserAction ("Accept", "Accept", NotificationActionType.Default, "check"),
                    new NotificationUserAction ("Reject", "Reject", NotificationActionType.Default, "cancel"),
                }, NotificationCategoryType.Default),
            };

            FirebasePushNotificationManager.Initialize(context, categories, autoRegistration, true, true);
        }
    }
}
