using System.Collections.Generic;
using garbeRex.Patient.Configs;
using garbeRex.Patient.Droid.Services.Telecom;
using Plugin.FirebasePushNotification;

namespace garbeRex.Patient.Droid.Services
{
    /// <summary>
    /// A push carrying the VoIP key is an incoming call: it rings through Android Telecom when the
    /// app's phone account is registered, otherwise as the call notification. Any other push gets
    /// the default handling.
    /// </summary>
    public class VoipPushNotificationHandler : DefaultPushNotificationHandler
    {
        public override void OnReceived(IDictionary<string, object> parameters)
        {
            if (!parameters.ContainsKey(VoipConfig.VOIP_KEY))
            {
                base.OnReceived(parameters);
                return;
            }

            if (TelecomRegistrationService.IsPhoneAccountRegistered())
                TelecomCallManager.ShowIncomingCall(parameters);
            else
                VoipNotificationManager.ShowIncomingCall(parameters);
        }
    }
}
