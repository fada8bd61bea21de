using System;

namespace garbeRex.Patient.Models
{
    /// <summary>
    /// An answered video call: the values of the call push's VoipConfig keys (SESSION_KEY,
    /// TOKEN_KEY, CALL_FROM_KEY).
    /// </summary>
    public class CrossVoipEventArgs : EventArgs
    {
        public string SessionId { get; set; }

        public string Token { get; set; }

        public string CallFrom { get; set; }
    }
}
