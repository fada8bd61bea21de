/*
 * Platform VoIP bridge that raises events for incoming calls and refreshed tokens, and can end the
 * platform call.
 */
using System;
using garbeRex.Patient.Models;

namespace garbeRex.Patient.DependencyServices
{
    public interface ICrossVoip
    {
        event EventHandler<CrossVoipEventArgs> OnCallReceived;
        event EventHandler<string> OnTokenRefresh;
        void EndPlatformCall();
    }
}
