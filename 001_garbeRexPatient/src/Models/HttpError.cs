using Newtonsoft.Json;

namespace garbeRex.Patient.Models
{
    /// <summary>
    /// Error body of a refused /token request; error_description carries the
    /// SecurityCode2FAType number when the device must confirm the login.
    /// </summary>
    public class HttpError
    {
        [JsonProperty("error_description")]
        public string ErrorDescription { get; set; }
    }
}
