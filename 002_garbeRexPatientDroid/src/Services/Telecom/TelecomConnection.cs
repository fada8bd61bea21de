/*
 * Represents one incoming Telecom call for the app. Answering or rejecting unregisters the app's
 * phone account and ends the connection. Answering also starts MainActivity with the call's
 * session, token and caller, taken from the connection request's extras. Because the account is
 * removed, TelecomCallManager rings no further calls until RegisterPhoneAccount runs again.
 */
using Android.Content;
using Android.Telecom;

using AndroidApp = Android.App.Application;
using garbeRex.Patient.Configs;

namespace garbeRex.Patient.Droid.Services.Telecom
{
    public class TelecomConnection : Connection
    {
        private ConnectionRequest _request;

        public TelecomConnection(ConnectionRequest request)
        {
            _request = request;
        }

        public override void OnAnswer()
        {
            // The account is unregistered and the connection destroyed before MainActivity starts.
            UnregisterPhoneAccountAndDestroyConnection(Causes.Local);
            StartMainActivity();
        }

        public override void OnReject()
        {
            // Rejecting only ends the call; no activity is started.
            UnregisterPhoneAccountAndDestroyConnection(Causes.Rejected);
        }

        private void UnregisterPhoneAccountAndDestroyConnection(Causes cause)
        {
            TelecomRegistrationService.UnregisterPhoneAccount();

            // Both answer and reject end the Telecom connection, an answer as a local hand-over. The
            // video call itself runs in the app.
            SetDisconnected(new DisconnectCause(cause));
            Destroy();
        }

        private void StartMainActivity()
        {
            Intent startIntent = new Intent(AndroidApp.Context, typeof(MainActivity));

            var session = _request.Extras.GetString(VoipConfig.SESSION_KEY);
            var token = _request.Extras.GetString(VoipConfig.TOKEN_KEY);
            var callFrom = _request.Extras.GetString(VoipConfig.CALL_FROM_KEY);

            // NewTask is required when an activity is started from the application context rather
            // than from an activity.
            startIntent.SetFlags(ActivityFlags.NewTask);
            // VOIP_KEY carries an empty value; only the key itself is set.
            startIntent.PutExtra(VoipConfig.VOIP_KEY, "");
            startIntent.PutExtra(VoipConfig.SESSION_KEY, session);
            startIntent.PutExtra(VoipConfig.TOKEN_KEY, token);
            startIntent.PutExtra(VoipConfig.CALL_FROM_KEY, callFrom);

            AndroidApp.Context.StartActivity(startIntent);
        }
    }
}
