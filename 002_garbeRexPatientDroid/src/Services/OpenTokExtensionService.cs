using System;
using System.Threading.Tasks;
using garbeRex.Patient.DependencyServices;
using garbeRex.Patient.Droid.Services;
using garbeRex.Patient.Models;
using Xamarin.Forms;
using Xamarin.Forms.OpenTok.Service;

[assembly: Dependency(typeof(OpenTokExtensionService))]

namespace garbeRex.Patient.Droid.Services
{
    /// <summary>
    /// The video call's session on Android, through the OpenTok service; its subscriber changes are
    /// passed on.
    /// </summary>
    public class OpenTokExtensionService : IOpenTokExtensionService
    {
        public OpenTokExtensionService()
        {
            CrossOpenTok.Current.SubscriberUpdated += () => SubscriberUpdated?.Invoke(new SubscriberUpdatedEventArgs());
        }

        public event Action<SubscriberUpdatedEventArgs> SubscriberUpdated;

        /// <summary>
        /// The api key, session id and token must be set on the OpenTok service first; without
        /// them no session starts.
        /// </summary>
        public void StartSession()
        {
            CrossOpenTok.Current.TryStartSession();
        }

        public void EndSession()
        {
            CrossOpenTok.Current.EndSession();
        }

        public Task<bool> RequestPermissionsAsync() => CrossOpenTok.Current.RequestPermissionsAsync();

        public bool CheckPermissions() => CrossOpenTok.Current.CheckPermissions();
    }
}
