/*
 * JSON model of an OAuth-style token response that Json.NET maps by property attribute, including
 * the dotted .expires and .issued keys. The response also carries the user's name fields.
 */
using System;
using Newtonsoft.Json;

namespace garbeRex.Patient.Business.Models
{
    public class Token
    {
        [JsonProperty("access_token")]
        public string AccessToken { get; set; }

        [JsonProperty("refresh_token")]
        public string RefreshToken { get; set; }

        [JsonProperty("token_type")]
        public string TokenType { get; set; }

        /// <summary>
        /// The lifetime in seconds as sent by the server; ExpirationDate is parsed separately, not
        /// computed from it.
        /// </summary>
        [JsonProperty("expires_in")]
        public int ExpiresIn { get; set; }

        /// <summary>
        /// Dotted keys cannot be C# identifiers, so JsonProperty maps them onto these properties.
        /// </summary>
        [JsonProperty(".expires")]
        public DateTime ExpirationDate { get; set; }

        [JsonProperty(".issued")]
        public DateTime IssuedDate { get; set; }

        [JsonProperty("FirstName")]
        public string FirstName { get; set; }

        [JsonProperty("LastName")]
        public string LastName { get; set; }

        [JsonProperty("userName")]
        public string UserName { get; set; }

        /// <summary>
        /// Server id of the signed-in patient; login stores it as the local patient's ServerId.
        /// </summary>
        public long PatientId { get; set; }
    }
}
