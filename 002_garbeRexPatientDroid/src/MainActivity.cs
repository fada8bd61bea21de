using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using garbeRex.Patient.Droid.Helpers;
using garbeRex.Patient.Droid.Services;
using garbeRex.Patient.Droid.Services.Telecom;
using Plugin.CurrentActivity;
using Plugin.FirebasePushNotification;
using Plugin.Permissions;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace garbeRex.Patient.Droid
{
    /// <summary>
    /// The launcher activity: starts Forms and the app, and routes the intents it receives (files
    /// shared into the app, answered calls, tapped pushes) and the picker's result to the services.
    /// </summary>
    [Activity(Label = "garbeRex Patient", Icon = "@mipmap/ic_launcher", Theme = "@style/MainTheme", MainLauncher = true,
        LaunchMode = LaunchMode.SingleTop, ScreenOrientation = ScreenOrientation.Portrait,
        ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation | ConfigChanges.UiMode | ConfigChanges.ScreenLayout | ConfigChanges.SmallestScreenSize)]
    [IntentFilter(new[] { Intent.ActionSend, Intent.ActionSendMultiple }, Categories = new[] { "android.intent.category.DEFAULT" }, DataMimeTypes = new[] { "image/*", "application/pdf" })]
    public class MainActivity : FormsAppCompatActivity
    {
        /// <summary>
        /// The request code CrossFilePickerService starts the file picker with.
        /// </summary>
        internal const int PickFileRequestCode = 0;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            Xamarin.Essentials.Platform.Init(this, savedInstanceState);
            CrossCurrentActivity.Current.Init(this, savedInstanceState);
            Forms.Init(this, savedInstanceState);

            CreateVoipChannel();
            TelecomRegistrationService.RegisterPhoneAccount();
            DisplayStatusBarHelper.SetVisibility(this);

            LoadApplication(new App());

            ProcessIntent(Intent);
        }

        protected override void OnNewIntent(Intent intent)
        {
            base.OnNewIntent(intent);
            ProcessIntent(intent);
        }

        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);

            if (requestCode == PickFileRequestCode)
                CrossFilePickerService.ProcessIntent(this, data);
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
            Xamarin.Essentials.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            PermissionsImplementation.Current.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }

        /// <summary>
        /// Shared files, the extras of an answered call and a tapped push each go to their service.
        /// </summary>
        void ProcessIntent(Intent intent)
        {
            CrossShareService.ProcessIntent(this, intent);
            CrossVoipService.ProcessIntent(intent);
            FirebasePushNotificationManager.ProcessIntent(this, intent);
        }

        /// <summary>
        /// Incoming calls are posted to this channel; on Android 8+ a notification without its
        /// channel is not shown.
        /// </summary>
        void CreateVoipChannel()
        {
            if (Build.VERSION.SdkInt < BuildVersionCodes.O)
                return;

            var channel = new NotificationChannel(VoipNotificationManager.CHANNEL_ID, "Calls", NotificationImportance.High)
            {
                Description = "Incoming video calls"
            };
            var manager = (NotificationManager)GetSystemService(NotificationService);
            manager.CreateNotificationChannel(channel);
        }
    }
}
