/*
 * Registers, checks and removes the app's Telecom phone account. Each method rebuilds the same
 * handle from the package name, AppConfig.TelecomConnectionServiceName and
 * AppConfig.ApplicationName. That handle must match the one TelecomCallManager builds, or calls
 * are not rung. When the Telecom service is unavailable, each method returns without doing
 * anything, and the check reports false.
 */
using AndroidApp = Android.App.Application;
using AndroidContentContext = Android.Content.Context;
using Android.Telecom;
using garbeRex.Patient.Configs;
using garbeRex.Patient.Services;

namespace garbeRex.Patient.Droid.Services.Telecom
{
    public class TelecomRegistrationService
    {
        public static void UnregisterPhoneAccount()
        {
            TelecomManager telecomManager = (TelecomManager)AndroidApp.Context.GetSystemService(AndroidContentContext.TelecomService);
            // There is no Telecom service, so there is no account to remove.
            if (telecomManager is null)
                return;
            
            PhoneAccountHandle handle = new PhoneAccountHandle(new Android.Content.ComponentName(AndroidApp.Context.PackageName, AppConfig.TelecomConnectionServiceName), AppConfig.ApplicationName);
            // TelecomConnection calls this after each answered or rejected call.
            telecomManager.UnregisterPhoneAccount(handle);
        }
      
        /// <summary>
        /// True when the app's phone account is registered, so Telecom can ring an incoming call.
        /// </summary>
        public static bool IsPhoneAccountRegistered()
        {
            TelecomManager telecomManager = (TelecomManager)AndroidApp.Context.GetSystemService(AndroidContentContext.TelecomService);
            if (telecomManager is null)
                return false;

            PhoneAccountHandle handle = new PhoneAccountHandle(new Android.Content.ComponentName(AndroidApp.Context.PackageName, AppConfig.TelecomConnectionServiceName), AppConfig.ApplicationName);
            return telecomManager.GetPhoneAccount(handle) != null;
        }

        public static void RegisterPhoneAccount()
        {
            TelecomManager telecomManager = (TelecomManager)AndroidApp.Context.GetSystemService(AndroidContentContext.TelecomService);
            // Without a Telecom service, nothing is registered and calls will not ring.
            if (telecomManager is null)
                return;

            PhoneAccountHandle handle = new PhoneAccountHandle(new Android.Content.ComponentName(AndroidApp.Context.PackageName, AppConfig.TelecomConnectionServiceName), AppConfig.ApplicationName);
            
            // Both registrations use the same handle and label and differ only in their
            // capability.
            var phoneAccount = new PhoneAccount.Builder(handle, AppConfig.ApplicationName)
                .SetCapabilities(PhoneAccount.CapabilitySelfManaged)
                .Build();
            telecomManager.RegisterPhoneAccount(phoneAccount);

            phoneAccount = new PhoneAccount.Builder(handle, AppConfig.ApplicationName)
                    .SetCapabilities(PhoneAccount.CapabilityCallProvider)
                    .Build();
            telecomManager.RegisterPhoneAccount(phoneAccount);
        }
    }
}
