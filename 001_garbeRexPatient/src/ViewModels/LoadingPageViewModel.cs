/*
 * Runs startup work off the UI thread when the loading page appears. It registers the Syncfusion
 * license, applies the UI language, and compares the stored app version with the current one. A
 * missing or different version rebuilds the base database and, once the new version is stored,
 * resends push tokens; a first install also stores the install id. Finally it swaps the root page
 * on the main thread, to the help page after an install or update and to the main page otherwise.
 */
using garbeRex.Patient.Business.Models;
using garbeRex.Patient.Business.Repositories;
using garbeRex.Patient.Business.Translations;
using garbeRex.Patient.Configs;
using garbeRex.Patient.Services;

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using Syncfusion.Licensing;
using Xamarin.Forms;
using Application = Xamarin.Forms.Application;
using garbeRex.Patient.Views;

namespace garbeRex.Patient.ViewModels
{
    public class LoadingPageViewModel : ViewModelBase
    {
        public async override void OnNavigatedTo()
        {
            await Task.Run(async () =>
            {
                SyncfusionLicenseProvider.RegisterLicense("YOUR_SYNCFUSION_LICENSE_KEY");
                await InitializeLanguage();

                var installedVersion = AppStore.GetAppVersion();
                // A first install has no stored version, so null also counts as a change and takes
                // the update path.
                var shouldUpdateBaseDatabase = installedVersion != AppConfig.APP_VERSION;

                if (shouldUpdateBaseDatabase)
                {
                    await BaseRepository.CreateBaseDatabase();
                }

                // Stored only after the database step, so if database creation throws, the old
                // version stays and the next launch retries.
                await AppStore.StoreAppVersionAsync();

                // Null means no earlier launch stored a version, so the install id is stored once,
                // on first run.
                if (installedVersion == null)
                {
                    await AppStore.StoreAppInstallIdAsync((await garbeRex.Patient.Services.AppCenter.Current.GetInstallIdAsync()).ToString());
                }

                if (shouldUpdateBaseDatabase)
                {
                    await SendPushTokensToApi();
                }


                Xamarin.Essentials.MainThread.BeginInvokeOnMainThread(() =>
                {
                    if (shouldUpdateBaseDatabase) 
                    {
                        Application.Current.MainPage = new NavigationPage(new HelpPage());
                        return;
                    }
                    Application.Current.MainPage = new NavigationPage(new MainPage());
                });
            });
        }

        private async Task InitializeLanguage()
        {
            string cultureCode = AppStore.GetLanguageCode();
            if (cultureCode == null)
            {
                // Only a Hungarian device language selects hu-HU; any other falls back to ro-RO.
                // The choice is stored, so later launches reuse it without checking the device.
                if (CultureInfo.InstalledUICulture.TwoLetterISOLanguageName.ToLower() != "hu") 
                {
                    cultureCode = "ro-RO";
                }
                else 
                {
                    cultureCode = "hu-HU";
                }
                await AppStore.StoreLanguageCodeAsync(cultureCode);
            }

            TextResource.Culture = new CultureInfo(cultureCode);
            // Sets the UI culture of the thread running this method, here the Task.Run worker.
            System.Threading.Thread.CurrentThread.CurrentUICulture = TextResource.Culture;
        }

        private async Task SendPushTokensToApi()
        {
            try
            {
                var token = AppStore.GetToken();
                // Without a stored auth token, nothing is sent.
                if (token == null) return;

                string firebaseToken = AppStore.GetFirebaseToken();
                string voipToken = AppStore.GetVoipToken();
                // On Android the VoIP slot carries the same value as the push token, so both are
                // null or both are set.
                if (Xamarin.Essentials.DeviceInfo.Platform == Xamarin.Essentials.DevicePlatform.Android)
                    voipToken = firebaseToken;

                if (firebaseToken == null && voipToken == null) return;

                // Any platform other than Android is reported as iOS.
                var runtimePlatform = Xamarin.Essentials.DeviceInfo.Platform == Xamarin.Essentials.DevicePlatform.Android ? RuntimePlatform.Android : RuntimePlatform.iOS;
                var dict = new Dictionary<string, string>
                {
                    { "runtimePlatform", ((int)runtimePlatform).ToString() },
                    { "token", firebaseToken },
                    { "voip_token", voipToken },
                    { "appVersion", AppConfig.APP_VERSION }
                };

                await ApiService.Current.PostPushTokens(dict);
            }
            catch (Exception e)
            {
                garbeRex.Patient.Services.AppCenter.Current.LogException(e);
            }
        }
    }
}
