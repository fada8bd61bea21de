/*
 * Rings an incoming VoIP call through the Android Telecom framework. It builds the app's phone
 * account handle. Only when Telecom knows that account does it copy the caller, session and token
 * strings into a Bundle and report a new incoming call with them. A missing key or a Telecom error
 * is logged to AppCenter, and the call is not shown.
 */
using System;
using System.Collections.Generic;
using Android.Telecom;
using garbeRex.Patient.Droid.Services;
using Plugin.Permissions;

using AndroidApp = Android.App.Application;
using AndroidContentContext = Android.Content.Context;
using garbeRex.Patient.Configs;
using garbeRex.Patient.Services;

namespace garbeRex.Patient.Droid.Services.Telecom
{
    public class TelecomCallManager
    {
        public static void ShowIncomingCall(IDictionary<string, object> parameters)
        {
            try
            {
                var telecomManager = (TelecomManager)AndroidApp.Context.GetSystemService(AndroidContentContext.TelecomService);
                PhoneAccountHandle handle = new PhoneAccountHandle(new Android.Content.ComponentName(AndroidApp.Context.PackageName, AppConfig.TelecomConnectionServiceName), AppConfig.ApplicationName);

                // Without a registered account, nothing rings and nothing is logged.
                if (telecomManager.GetPhoneAccount(handle) != null)
                {
                    var callFrom = parameters[VoipConfig.CALL_FROM_KEY] as string;
                    var session = parameters[VoipConfig.SESSION_KEY] as string;
                    var token = parameters[VoipConfig.TOKEN_KEY] as string;

                    Android.OS.Bundle bundle = new Android.OS.Bundle();
                    bundle.PutString(VoipConfig.CALL_FROM_KEY, callFrom);
                    bundle.PutString(VoipConfig.SESSION_KEY, session);
                    // These are the same keys that TelecomConnection reads back from its request
                    // extras.
                    bundle.PutString(VoipConfig.TOKEN_KEY, token);
                    
                    telecomManager.AddNewIncomingCall(handle, bundle);
                }
            } 
            catch (Exception exception)
            {
                AppCenter.Current.LogException(exception);
            }
        }
    }
}
