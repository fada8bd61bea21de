/*
 * Handles the Answer and Reject buttons of the incoming call notification built by
 * VoipNotificationManager. Answer starts MainActivity with the call's session, token and caller.
 * Both buttons then cancel the notification whose id their intent carries.
 */
using Android.App;
using Android.Content;
using garbeRex.Patient.Business.Translations;
using garbeRex.Patient.Configs;
using garbeRex.Patient.Droid.Services;

using AndroidApp = Android.App.Application;

namespace garbeRex.Patient.Droid.Services
{
    [IntentFilter(new[] { VoipNotificationManager.ACTION_RECEIVE_CALL, VoipNotificationManager.ACTION_REJECT_CALL })]
    [BroadcastReceiver(Enabled = true)]
    public class VoipBroadcastReceiver : BroadcastReceiver
    {
        public override void OnReceive(Context context, Intent intent)
        {
            // Intents with no extras are ignored, and the notification stays.
            if (intent != null && intent.Extras != null)
            {
                // The response extra, not the intent action, decides whether this is an answer.
                if (intent.GetStringExtra(VoipNotificationManager.ACTION_RESPONSE) == VoipNotificationManager.ACTION_RECEIVE_CALL)
                {
                    Intent startIntent = new Intent(AndroidApp.Context, typeof(MainActivity));

                    var session = intent.Extras.GetString(VoipConfig.SESSION_KEY);
                    var token = intent.Extras.GetString(VoipConfig.TOKEN_KEY);
                    var callFrom = intent.Extras.GetString(VoipConfig.CALL_FROM_KEY);

                    startIntent.SetFlags(ActivityFlags.NewTask);
                    startIntent.PutExtra(VoipConfig.VOIP_KEY, "");
                    startIntent.PutExtra(VoipConfig.SESSION_KEY, session);
                    startIntent.PutExtra(VoipConfig.TOKEN_KEY, token);
                    startIntent.PutExtra(VoipConfig.CALL_FROM_KEY, callFrom);

                    AndroidApp.Context.StartActivity(startIntent);
                }

                // This runs for both answer and reject. The notification is ongoing, so it is
                // removed only here, and a missing id reads as 0.
                var notificationId = intent.Extras.GetInt("notificationId");
                var manager = (NotificationManager)AndroidApp.Context.GetSystemService(Context.NotificationService);
                manager.Cancel(notificationId);
            }
        }
    }
}
