using Android.App;
using Android.Telecom;
using garbeRex.Patient.Configs;

namespace garbeRex.Patient.Droid.Services.Telecom
{
    /// <summary>
    /// The connection service named by the app's phone account: Telecom asks it for each incoming
    /// call.
    /// </summary>
    [Service(Name = AppConfig.TelecomConnectionServiceName, Permission = "android.permission.BIND_TELECOM_CONNECTION_SERVICE", Exported = true)]
    [IntentFilter(new[] { "android.telecom.ConnectionService" })]
    public class TelecomConnectionService : ConnectionService
    {
        public override Connection OnCreateIncomingConnection(PhoneAccountHandle connectionManagerPhoneAccount, ConnectionRequest request)
        {
            return new TelecomConnection(request);
        }
    }
}
