// Stand-in for AndroidX.Core.App.NotificationCompat: the builder of notifications.
using System.Collections.Generic;
using Android.App;
using Android.Content;

namespace AndroidX.Core.App
{
    public static class NotificationCompat
    {
        public const int PriorityHigh = 1;
        public const string CategoryCall = "call";

        public class Builder : Java.Lang.Object
        {
            readonly Notification _notification = new Notification();
            readonly List<Notification.Action> _actions = new List<Notification.Action>();

            public Builder(Context context, string channelId) => _notification.ChannelId = channelId;

            public Builder SetOngoing(bool ongoing)
            {
                _notification.Ongoing = ongoing;
                return this;
            }

            /// <summary>
            /// The icon is ignored here, while Android's builder stores it.
            /// </summary>
            public Builder SetSmallIcon(int icon) => this;

            public Builder SetLargeIcon(Android.Graphics.Bitmap icon) => this;

            public Builder SetContentTitle(string title)
            {
                _notification.Title = title;
                return this;
            }

            public Builder SetContentText(string text)
            {
                _notification.Text = text;
                return this;
            }

            public Builder SetPriority(int priority)
            {
                _notification.Priority = priority;
                return this;
            }

            public Builder SetCategory(string category)
            {
                _notification.Category = category;
                return this;
            }

            public Builder SetSound(Android.Net.Uri sound)
            {
                _notification.Sound = sound;
                return this;
            }

            public Builder AddAction(int icon, string title, PendingIntent intent)
            {
                _actions.Add(new Notification.Action(icon, title, intent));
                return this;
            }

            public Builder SetContentIntent(PendingIntent intent)
            {
                _notification.ContentIntent = intent;
                return this;
            }

            /// <summary>
            /// highPriority is ignored here, while Android sets the notification's high-priority
            /// flag from it.
            /// </summary>
            public Builder SetFullScreenIntent(PendingIntent intent, bool highPriority)
            {
                _notification.FullScreenIntent = intent;
                return this;
            }

            /// <summary>
            /// Each Build here hands back the same Notification object, while Android's builder
            /// makes a new one per call.
            /// </summary>
            public Notification Build()
            {
                _notification.Actions = _actions.ToArray();
                return _notification;
            }
        }
    }
}
