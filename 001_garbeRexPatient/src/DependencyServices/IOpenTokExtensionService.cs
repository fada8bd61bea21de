/*
 * Platform OpenTok video control that starts and ends a session and checks or requests
 * permissions. Subscriber updates are reported through an event.
 */
using System;
using System.Threading.Tasks;
using garbeRex.Patient.Models;

namespace garbeRex.Patient.DependencyServices
{
    public interface IOpenTokExtensionService
    {
        event Action<SubscriberUpdatedEventArgs> SubscriberUpdated;
        void StartSession();
        void EndSession();
        Task<bool> RequestPermissionsAsync();
        bool CheckPermissions();
    }
}
