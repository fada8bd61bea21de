/*
 * Connects the platform VoIP service to the app. Incoming calls open a video call page over the
 * appointments main page, and refreshed tokens are saved and sent to the API. OnSleep and OnResume
 * detach and reattach only the call handler, so each sleep must be matched by one resume to avoid
 * duplicate or missing handlers.
 */
using System.Threading.Tasks;
using garbeRex.Patient.Models;
using garbeRex.Patient.Sections.Appointments.Views;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace garbeRex.Patient.Services
{
    public class CrossVoipManager
    {
        public static void Initialize()
        {
            CrossVoip.Current.OnCallReceived += Current_OnCallReceived;
            CrossVoip.Current.OnTokenRefresh += Current_OnTokenRefresh;
        }

        public static void OnSleep()
        {
            CrossVoip.Current.OnCallReceived -= Current_OnCallReceived;
        }

        public static void OnResume()
        {
            CrossVoip.Current.OnCallReceived += Current_OnCallReceived;
        }

        private static void Current_OnCallReceived(object sender, CrossVoipEventArgs args)
        {
            MainThread.BeginInvokeOnMainThread(async () =>
            {
                await Task.Delay(1000);
                // Shell is checked after the delay, inside the main-thread callback.
                if (Shell.Current != null)
                {
                    await Shell.Current.Navigation.PopToRootAsync();
                    var appointmentsMainPage = new MainPage();
                    var videoPage = new VideoCallPage(args);
                    await Shell.Current.Navigation.PushAsync(videoPage);
                    // Leaves the stack as root, appointments list, video page, so that Back
                    // returns to the list.
                    Shell.Current.Navigation.InsertPageBefore(appointmentsMainPage, videoPage);
                }
            });
        }

        /// <summary>
        /// Stores the token before sending, because SendTokensToApi reads it back from AppStore;
        /// empty or blank tokens are ignored.
        /// </summary>
        private static async void Current_OnTokenRefresh(object sender, string token)
        {
            if (!string.IsNullOrWhiteSpace(token))
            {
                await AppStore.StoreVoipTokenAsync(token);
                await BasePushManager.SendTokensToApi();
            }
        }
    }
}
