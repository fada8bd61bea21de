/*
 * Reports the stored Firebase and VoIP push tokens to the API, together with the platform and the
 * app version, reading every value from AppStore.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using garbeRex.Patient.Business.Models;
using garbeRex.Patient.Configs;
using garbeRex.Patient.Models;
using Xamarin.Essentials;

namespace garbeRex.Patient.Services
{
    public class BasePushManager
    {
        /// <summary>
        /// Sends nothing when no login token is stored or when neither push token is set; one of
        /// the two may still be null in the payload. Any exception is logged to AppCenter instead
        /// of thrown.
        /// </summary>
        public static async Task SendTokensToApi()
        {
            try
            {
                var user = AppStore.GetToken();
                if (user == null)
                    return;
                var token = AppStore.GetFirebaseToken();
                var voipToken = AppStore.GetVoipToken();
                if (token == null && voipToken == null)
                    return;
                // Every platform other than Android is reported as iOS, and the enum is sent as
                // its integer text.
                var platform = DeviceInfo.Platform == DevicePlatform.Android
                    ? RuntimePlatform.Android
                    : RuntimePlatform.iOS;
                var data = new Dictionary<string, string>
                {
                    {"runtimePlatform", (int) platform +  ""},
                    {"token", token},
                    {"voip_token", voipToken},
                    {"appVersion", AppConfig.APP_VERSION}
                };

                await ApiService.Current.PostPushTokens(data);
            }
            catch (Exception e)
            {
                AppCenter.Current.LogException(e);
            }
        }
    }
}
