// Stand-in for Plugin.FirebasePushNotification: the device's push token (made on Initialize and kept in
// the app data, as Firebase keeps it), the push events, the notification handler, the notification
// categories, ProcessIntent for a tapped notification, and PNFirebaseMessagingService, through which the
// host delivers a received push or a new token as Firebase's messaging service would.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.App;
using Android.Content;
using Plugin.FirebasePushNotification.Abstractions;
using Xamarin.Essentials;

namespace Plugin.FirebasePushNotification.Abstractions
{
    public delegate void FirebasePushNotificationTokenEventHandler(object source, FirebasePushNotificationTokenEventArgs e);

    public delegate void FirebasePushNotificationResponseEventHandler(object source, FirebasePushNotificationResponseEventArgs e);

    public class FirebasePushNotificationTokenEventArgs : EventArgs
    {
        public FirebasePushNotificationTokenEventArgs(string token) => Token = token;

        public string Token { get; }
    }

    public class FirebasePushNotificationResponseEventArgs : EventArgs
    {
        public FirebasePushNotificationResponseEventArgs(IDictionary<string, object> data) => Data = data;

        public IDictionary<string, object> Data { get; }
    }
}

namespace Plugin.FirebasePushNotification
{
    public enum NotificationActionType
    {
        Default,
        Foreground
    }

    public enum NotificationCategoryType
    {
        Default
    }

    public class NotificationUserAction
    {
        public NotificationUserAction(string id, string title, NotificationActionType type = NotificationActionType.Default, string icon = "")
        {
            Id = id;
            Title = title;
            Type = type;
            Icon = icon;
        }

        public string Id { get; }

        public string Title { get; }

        public NotificationActionType Type { get; }

        public string Icon { get; }
    }

    public class NotificationUserCategory
    {
        public NotificationUserCategory(string category, List<NotificationUserAction> actions, NotificationCategoryType type = NotificationCategoryType.Default)
        {
            Category = category;
            Actions = actions;
            Type = type;
        }

        public string Category { get; }

        public List<NotificationUserAction> Actions { get; }

        public NotificationCategoryType Type { get; }
    }

    public interface IPushNotificationHandler
    {
        /// <summary>
        /// A push arrived; parameters are its data.
        /// </summary>
        void OnReceived(IDictionary<string, object> parameters);
    }

    /// <summary>
    /// Shows each received push as a notification: here, one line of what the phone would show.
    /// </summary>
    public class DefaultPushNotificationHandler : IPushNotificationHandler
    {
        public virtual void OnReceived(IDictionary<string, object> parameters)
        {
            parameters.TryGetValue("title", out var title);
            if (!parameters.TryGetValue("body", out var body))
                parameters.TryGetValue("message", out body);
            Console.WriteLine($"[push] notification: {title} {body}".TrimEnd());
        }
    }

    public static class CrossFirebasePushNotification
    {
        public static FirebasePushNotificationManager Current { get; } = new FirebasePushNotificationManager();
    }

    public class FirebasePushNotificationManager
    {
        const string TokenFileName = "firebase.token";

        static FirebasePushNotificationResponseEventArgs _delayedResponse;

        FirebasePushNotificationResponseEventHandler _onNotificationOpened;

        internal FirebasePushNotificationManager()
        {
        }

        public static string DefaultNotificationChannelId { get; set; } = "FirebasePushNotificationChannel";

        public static string DefaultNotificationChannelName { get; set; } = "General";

        /// <summary>
        /// The device's token, empty until Firebase has made one.
        /// </summary>
        public string Token
        {
            get
            {
                var path = TokenPath;
                return File.Exists(path) ? File.ReadAllText(path) : string.Empty;
            }
        }

        public IPushNotificationHandler NotificationHandler { get; set; }

        public event FirebasePushNotificationTokenEventHandler OnTokenRefresh;

        /// <summary>
        /// A notification tapped before anyone listens (the app started by the tap) is raised to the
        /// first listener.
        /// </summary>
        public event FirebasePushNotificationResponseEventHandler OnNotificationOpened
        {
            add
            {
                _onNotificationOpened += value;
                var delayed = _delayedResponse;
                _delayedResponse = null;
                if (delayed != null)
                    value(this, delayed);
            }
            remove => _onNotificationOpened -= value;
        }

        static string TokenPath => Path.Combine(FileSystem.AppDataDirectory, TokenFileName);

        public void Subscribe(string topic) { }

        /// <summary>
        /// With autoRegistration the device registers: Firebase makes a token when it has none, or
        /// always when resetToken is set, and OnTokenRefresh is raised with it.
        /// </summary>
        public static void Initialize(Context context, NotificationUserCategory[] notificationCategories, bool resetToken, bool createDefaultNotificationChannel = true, bool autoRegistration = true)
        {
            if (autoRegistration && (resetToken || string.IsNullOrEmpty(CrossFirebasePushNotification.Current.Token)))
                new PNFirebaseMessagingService().OnNewToken(Guid.NewGuid().ToString("N"));
        }

        /// <summary>
        /// An intent with extras, such as a tapped notification's, raises OnNotificationOpened with
        /// the extras as its data.
        /// </summary>
        public static void ProcessIntent(Activity activity, Intent intent, bool enableDelayedResponse = true)
        {
            var extras = intent?.Extras;
            if (extras == null || extras.IsEmpty)
                return;

            var data = extras.KeySet()
                .Where(key => extras.Get(key) != null)
                .ToDictionary(key => key, key => (object)$"{extras.Get(key)}");
            var response = new FirebasePushNotificationResponseEventArgs(data);

            var current = CrossFirebasePushNotification.Current;
            if (current._onNotificationOpened == null && enableDelayedResponse)
                _delayedResponse = response;
            else
                current._onNotificationOpened?.Invoke(current, response);
        }

        internal void SaveToken(string token)
        {
            File.WriteAllText(TokenPath, token);
            OnTokenRefresh?.Invoke(this, new FirebasePushNotificationTokenEventArgs(token));
        }
    }

    /// <summary>
    /// What Firebase's messaging service calls on the phone; the host calls it to deliver a push or a
    /// new token.
    /// </summary>
    public class PNFirebaseMessagingService
    {
        /// <summary>
        /// A push with this data arrived: the handler shows it.
        /// </summary>
        public void OnMessageReceived(IDictionary<string, string> data)
        {
            var parameters = data.ToDictionary(pair => pair.Key, pair => (object)pair.Value);
            var current = CrossFirebasePushNotification.Current;
            current.NotificationHandler?.OnReceived(parameters);
        }

        /// <summary>
        /// Firebase made a new token for the device: it is kept and OnTokenRefresh is raised.
        /// </summary>
        public void OnNewToken(string token) => CrossFirebasePushNotification.Current.SaveToken(token);
    }
}
