/*
 * Posts the incoming call notification for a VoIP push. The caller JSON is parsed into a Physician
 * for the title. A random id ties together the notification and its three pending intents: Answer
 * and Reject broadcasts to VoipBroadcastReceiver, and a full-screen launch of VoipCallActivity.
 * The answer and full-screen intents carry the caller, session and token, while reject carries
 * only the id, which the receiver later uses to cancel the notification.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Media;
using AndroidX.Core.App;
using Java.Util;
using garbeRex.Patient.Business.Models;
using garbeRex.Patient.Droid.Services;
using Newtonsoft.Json;
using Plugin.CurrentActivity;

using AndroidApp = Android.App.Application;
using garbeRex.Patient.Business.Translations;
using garbeRex.Patient.Configs;
using garbeRex.Patient.Services;

namespace garbeRex.Patient.Droid.Services
{
    public class VoipNotificationManager
    {
        internal const string CHANNEL_ID = "VoipChannel";

        /// <summary>
        /// These action strings also make up the receiver's IntentFilter, so changing one here
        /// changes what the receiver accepts.
        /// </summary>
        public const string ACTION_RECEIVE_CALL = "garbeRex.Mobile_RECEIVE_CALL";
        public const string ACTION_REJECT_CALL = "garbeRex.Mobile_REJECT_CALL";
        public const string ACTION_RESPONSE = "garbeRex.Mobile_CallResponse";

        public static void ShowIncomingCall(IDictionary<string, object> parameters)
        {
            // Texts are resolved in ro-RO whatever the device language, and the culture is set on
            // the current thread before the Answer and Reject labels are read.
            TextResource.Culture = new CultureInfo("ro-RO");
            Thread.CurrentThread.CurrentUICulture = TextResource.Culture;

            var callFrom = parameters[VoipConfig.CALL_FROM_KEY] as string;
            var session = parameters[VoipConfig.SESSION_KEY] as string;
            var token = parameters[VoipConfig.TOKEN_KEY] as string;

            // The intents forward the raw JSON string, not the parsed Physician.
            var physician = JsonConvert.DeserializeObject<Physician>(callFrom);

            var manager = (NotificationManager)AndroidApp.Context.GetSystemService(Context.NotificationService);
            // The id is a random value from 0 up to int.MaxValue - 1.
            int notificationId = new Java.Util.Random().NextInt(int.MaxValue);

            var builder = new NotificationCompat.Builder(AndroidApp.Context, CHANNEL_ID);
            // Ongoing keeps the user from swiping the notification away, so it stays until it is
            // cancelled by id, as VoipBroadcastReceiver does.
            builder.SetOngoing(true);
            builder.SetSmallIcon(Resource.Drawable.app_icon_white);
            builder.SetLargeIcon(BitmapFactory.DecodeResource(AndroidApp.Context.Resources, Resource.Mipmap.ic_launcher));
            builder.SetContentTitle(physician.FullName);
            builder.SetContentText("garbeRex.Mobile");
            builder.SetPriority(NotificationCompat.PriorityHigh);
            builder.SetCategory(NotificationCompat.CategoryCall);
            // On Android 8 and later, sound and importance come from the VoipChannel channel, so
            // these builder settings affect only older versions.
            builder.SetSound(RingtoneManager.GetDefaultUri(RingtoneType.Ringtone));

            Intent receiveCallIntent = new Intent(AndroidApp.Context, typeof(VoipBroadcastReceiver));
            receiveCallIntent.PutExtra(ACTION_RESPONSE, ACTION_RECEIVE_CALL);
            receiveCallIntent.PutExtra("notificationId", notificationId);
            receiveCallIntent.PutExtra(VoipConfig.CALL_FROM_KEY, callFrom);
            receiveCallIntent.PutExtra(VoipConfig.SESSION_KEY, session);
            receiveCallIntent.PutExtra(VoipConfig.TOKEN_KEY, token);
            receiveCallIntent.SetAction(ACTION_RECEIVE_CALL);

            Intent rejectCallIntent = new Intent(AndroidApp.Context, typeof(VoipBroadcastReceiver));
            rejectCallIntent.PutExtra(ACTION_RESPONSE, ACTION_REJECT_CALL);
            rejectCallIntent.PutExtra("notificationId", notificationId);
            // Answer and reject share a request code but have different actions, so Android keeps
            // them as separate pending intents.
            rejectCallIntent.SetAction(ACTION_REJECT_CALL);

            // The request codes are the notification id, so each call's pending intents keep its
            // own extras.
            var receivePendingIntent = PendingIntent.GetBroadcast(AndroidApp.Context, notificationId, receiveCallIntent, PendingIntentFlags.UpdateCurrent);
            // UpdateCurrent replaces the extras of a matching pending intent with these.
            var rejectPendingIntent = PendingIntent.GetBroadcast(AndroidApp.Context, notificationId, rejectCallIntent, PendingIntentFlags.UpdateCurrent);

            builder.AddAction(Resource.Drawable.ic_call_white_24dp, TextResource.Answer, receivePendingIntent);
            builder.AddAction(Resource.Drawable.ic_call_end_white_24dp, TextResource.Reject, rejectPendingIntent);

            var fullScreenIntent = new Intent(Intent.ActionMain, null);
            fullScreenIntent.SetFlags(ActivityFlags.NewTask | ActivityFlags.ExcludeFromRecents);
            fullScreenIntent.SetClass(AndroidApp.Context, typeof(VoipCallActivity));

            fullScreenIntent.PutExtra("notificationId", notificationId);
            fullScreenIntent.PutExtra(VoipConfig.CALL_FROM_KEY, callFrom);
            fullScreenIntent.PutExtra(VoipConfig.SESSION_KEY, session);
            fullScreenIntent.PutExtra(VoipConfig.TOKEN_KEY, token);

            // The same pending intent opens the call screen when the notification is tapped, and
            // as the full-screen intent it can show that screen directly on a locked device.
            var fullScreenPendingIntent = PendingIntent.GetActivity(AndroidApp.Context, notificationId, fullScreenIntent, PendingIntentFlags.UpdateCurrent);
            builder.SetContentIntent(fullScreenPendingIntent);
            builder.SetFullScreenIntent(fullScreenPendingIntent, true); // full screen intent

            var notification = builder.Build();
            manager.Notify(notificationId, notification);
        }
    }
}
