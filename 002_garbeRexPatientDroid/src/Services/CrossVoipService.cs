using System;
using Android.Content;
using garbeRex.Patient.Configs;
using garbeRex.Patient.DependencyServices;
using garbeRex.Patient.Droid.Services;
using garbeRex.Patient.Droid.Services.Telecom;
using garbeRex.Patient.Models;
using garbeRex.Patient.Services;
using Xamarin.Forms;

[assembly: Dependency(typeof(CrossVoipService))]

namespace garbeRex.Patient.Droid.Services
{
    /// <summary>
    /// Android side of the video calls: an answered call reaches MainActivity as intent extras and
    /// is raised as OnCallReceived. On Android the VoIP token is the Firebase token, which
    /// FirebaseNotifications stores and posts, so OnTokenRefresh is not raised here.
    /// </summary>
    public class CrossVoipService : ICrossVoip
    {
        /// <summary>
        /// Holds a call answered before anyone subscribed (for example on a cold start); only the
        /// latest is kept.
        /// </summary>
        static CrossVoipEventArgs _delayedCall;

        static EventHandler<CrossVoipEventArgs> _onCallReceived;

        public event EventHandler<CrossVoipEventArgs> OnCallReceived
        {
            add
            {
                _onCallReceived += value;

                // The first subscriber gets the waiting call at once, and only once.
                if (_delayedCall != null)
                {
                    var call = _delayedCall;
                    _delayedCall = null;
                    _onCallReceived(CrossVoip.Current, call);
                }
            }

            remove
            {
                _onCallReceived -= value;
            }
        }

        public event EventHandler<string> OnTokenRefresh;

        /// <summary>
        /// Answering unregisters the phone account, so it is registered again for the next call.
        /// </summary>
        public void EndPlatformCall()
        {
            TelecomRegistrationService.RegisterPhoneAccount();
        }

        /// <summary>
        /// Called with MainActivity's intents. Only intents carrying the VoIP key are calls.
        /// </summary>
        public static void ProcessIntent(Intent intent)
        {
            if (intent == null || !intent.HasExtra(VoipConfig.VOIP_KEY))
                return;

            var call = new CrossVoipEventArgs
            {
                SessionId = intent.GetStringExtra(VoipConfig.SESSION_KEY),
                Token = intent.GetStringExtra(VoipConfig.TOKEN_KEY),
                CallFrom = intent.GetStringExtra(VoipConfig.CALL_FROM_KEY)
            };

            if (_onCallReceived == null)
                _delayedCall = call;
            else
                _onCallReceived(CrossVoip.Current, call);
        }
    }
}
