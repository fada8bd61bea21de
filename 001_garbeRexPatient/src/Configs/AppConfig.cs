namespace garbeRex.Patient.Configs
{
    public class AppConfig
    {
        /// <summary>
        /// Shared app-wide constants; APP_VERSION is a literal string and does not follow the
        /// package version.
        /// </summary>
        public const string APP_KEY = "YOUR_APP_KEY";
        public const string APP_VERSION = "1.8.1";
        public const string SYNCFUSION_KEY = "YOUR_SYNCFUSION_LICENSE_KEY";
        public const string MELNETIX_SUPPORT_PHONE_NUMBER = "+40200000000";

        /// <summary>
        /// The phone account's label, and the Android class name of the telecom connection
        /// service that shows incoming video calls.
        /// </summary>
        public const string ApplicationName = "garbeRex Patient";
        public const string TelecomConnectionServiceName = "garbeRex.patient.droid.telecom.TelecomConnectionService";
    }
}
