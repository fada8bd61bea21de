namespace garbeRex.Patient.Configs
{
    public class ApiConfig
    {
        /// <summary>
        /// Base address for the web client; routes in IMobileApi start with a slash and resolve
        /// against this root.
        /// </summary>
        public const string SERVER_URL = "https://api3.clinic.example/";
    }
}
