/*
 * Per-platform App Center keys, one for iOS and one for Android.
 */
namespace garbeRex.Patient.Configs
{
    public class AppCenterConfig
    {
        public const string IOS_KEY = "YOUR_APPCENTER_IOS_KEY";
        public const string ANDROID_KEY = "YOUR_APPCENTER_ANDROID_KEY";
    }
}
