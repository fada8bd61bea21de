using System;

namespace garbeRex.Patient.Models
{
    /// <summary>
    /// Raised by IOpenTokExtensionService when the video call's subscriber changes.
    /// </summary>
    public class SubscriberUpdatedEventArgs : EventArgs
    {
    }
}
