/*
 * Connects the Firebase push plugin to the app by subscribing to the "general" topic and attaching
 * handlers for token refresh and notification taps. When a token changes, it is saved through
 * AppStore and sent to the API by BasePushManager; on Android the same token is also saved as the
 * VoIP token. When a tapped notification carries a message payload, the message is deserialized,
 * saved locally under its patient if it is not already stored, and the shell is popped to its root
 * page. The handlers are attached only in Initialize, so events are handled only after it has run.
 */
using System;
using garbeRex.Patient.Business.Models;
using garbeRex.Patient.Business.Repositories; 
using garbeRex.Shared.Utils;
using Plugin.FirebasePushNotification;
using Plugin.FirebasePushNotification.Abstractions;
using Xamarin.Essentials;

namespace garbeRex.Patient.Services
{
    public class FirebaseNotifications
    {
        public static async void Initialize()
        {
            CrossFirebasePushNotification.Current.Subscribe("general");
            CrossFirebasePushNotification.Current.OnTokenRefresh += Current_OnTokenRefresh;
            CrossFirebasePushNotification.Current.OnNotificationOpened += Current_OnNotificationOpened;

            if (DeviceInfo.Platform == DevicePlatform.Android)
            {
                var token = CrossFirebasePushNotification.Current.Token;
                // The token is sent only when it differs from the stored one, so a launch with an
                // unchanged token makes no API call.
                if (!string.IsNullOrWhiteSpace(token) && AppStore.GetFirebaseToken() != token)
                {
                    await AppStore.StoreFirebaseTokenAsync(token);
                    await AppStore.StoreVoipTokenAsync(token);
                    await BasePushManager.SendTokensToApi();
                }
            } 
        }

        private static async void Current_OnNotificationOpened(object source, FirebasePushNotificationResponseEventArgs e)
        {
            // A notification without MESSAGE_KEY is ignored completely, including the navigation
            // below.
            if (e.Data.ContainsKey("MESSAGE_KEY"))
            {
                var messageAsString = e.Data["MESSAGE_KEY"].ToString();
                Message msg = JsonUtils.Deserialize<Message>(messageAsString);

                var patient = await PatientsRepository.GetByServerIdAsync(msg.PatientId);

                if (patient != null)
                {
                    // The duplicate check uses msg.Id while it still holds the server's id, so it
                    // has to run before the ids are swapped below.
                    bool exists = await MessagesRepository.Exists(patient.Id, msg.Physician.Id, msg.Id);
                    if (!exists)
                    {
                        msg.ServerId = msg.Id;
                        msg.Id = 0;

                        msg.Received = true;
                        msg.SyncDate = DateTime.Now; 
                        await MessagesRepository.SaveAsync(msg, patient.Id);
                    }
                }

                // Navigation happens even when the patient is unknown or the message already
                // exists.
                if(Shell.Current != null)
				{
                    // Shell navigation is a UI call, so it is sent to the main thread.
                    Xamarin.Essentials.MainThread.BeginInvokeOnMainThread(async () => { await Shell.Current.Navigation.PopToRootAsync(); });
                }            
            }
        } 

        private static async void Current_OnTokenRefresh(object source, FirebasePushNotificationTokenEventArgs e)
        {
            // A blank token is neither stored nor sent.
            if (!string.IsNullOrWhiteSpace(e.Token))
            {
                await AppStore.StoreFirebaseTokenAsync(e.Token);
                if (DeviceInfo.Platform == DevicePlatform.Android)
                {
                    await AppStore.StoreVoipTokenAsync(e.Token);
                }
                await BasePushManager.SendTokensToApi();
            }
        }
    }
}
