using System;

namespace garbeRex.Patient.Configs
{
    public class ApiConfig
    {
        /// <summary>
        /// Base address for the web client; routes in IMobileApi start with a slash and resolve
        /// against this root.
        /// The GARBEREX_API_URL environment variable replaces it when set.
        /// </summary>
        public static readonly string SERVER_URL = (Environment.GetEnvironmentVariable("GARBEREX_API_URL") ?? "https://api3.clinic.example/").TrimEnd('/') + "/";
    }
}
