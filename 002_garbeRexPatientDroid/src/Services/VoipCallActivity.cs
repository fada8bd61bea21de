/*
 * Shows an incoming call on its own screen, even over the lock screen, with the caller read from
 * the launching intent's JSON extra. Answer passes the session, token and caller on to
 * MainActivity in a new task, then takes the same close path as Reject: it removes the
 * notification and finishes the activity.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Widget;
using garbeRex.Patient.Business.Models;
using garbeRex.Patient.Business.Translations;
using garbeRex.Patient.Configs;
using Newtonsoft.Json;

using AndroidApp = Android.App.Application;

namespace garbeRex.Patient.Droid.Services
{
    /// <summary>
    /// The full-screen incoming call: the caller's name with Answer and Reject. Answer opens
    /// MainActivity with the call data, as the notification's Answer does; both close the
    /// notification.
    /// </summary>
    [Activity(Label = "garbeRex Patient", LaunchMode = Android.Content.PM.LaunchMode.SingleTop, ExcludeFromRecents = true, ShowWhenLocked = true, TurnScreenOn = true)]
    public class VoipCallActivity : Activity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            var callFrom = Intent.GetStringExtra(VoipConfig.CALL_FROM_KEY);
            // When the caller extra is missing, GetStringExtra gives null and DeserializeObject
            // throws, so the launching intent must carry the caller as JSON.
            var physician = JsonConvert.DeserializeObject<Physician>(callFrom);

            var layout = new LinearLayout(this);
            layout.AddView(new TextView(this) { Text = physician.FullName });

            var answerButton = new Button(this) { Text = TextResource.Answer };
            answerButton.Click += (sender, e) => Answer();
            layout.AddView(answerButton);

            var rejectButton = new Button(this) { Text = TextResource.Reject };
            rejectButton.Click += (sender, e) => CloseCall();
            layout.AddView(rejectButton);

            SetContentView(layout);
        }

        void Answer()
        {
            var startIntent = new Intent(AndroidApp.Context, typeof(MainActivity));
            // Starting an activity from the application context needs NewTask; SetFlags replaces
            // any earlier flags rather than adding to them.
            startIntent.SetFlags(ActivityFlags.NewTask);
            // The VoIP key's presence marks the launch as a call.
            startIntent.PutExtra(VoipConfig.VOIP_KEY, "");
            // Session, token and caller are copied over unchanged; if the launching intent lacks
            // one, it is put as null.
            startIntent.PutExtra(VoipConfig.SESSION_KEY, Intent.GetStringExtra(VoipConfig.SESSION_KEY));
            startIntent.PutExtra(VoipConfig.TOKEN_KEY, Intent.GetStringExtra(VoipConfig.TOKEN_KEY));
            startIntent.PutExtra(VoipConfig.CALL_FROM_KEY, Intent.GetStringExtra(VoipConfig.CALL_FROM_KEY));
            AndroidApp.Context.StartActivity(startIntent);

            CloseCall();
        }

        void CloseCall()
        {
            var manager = (NotificationManager)GetSystemService(NotificationService);
            // The launcher's int extra "notificationId" selects the notification to cancel, so
            // both buttons take the call off the shade before this screen finishes.
            manager.Cancel(Intent.Extras.GetInt("notificationId"));
            Finish();
        }
    }
}
