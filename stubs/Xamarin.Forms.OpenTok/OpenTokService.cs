// Stand-in for Xamarin.Forms.OpenTok.Service: the video-call session. Starting a session with its api
// key, session id and token connects and publishes the own camera and microphone; the other side's stream
// then arrives on the main thread (SubscriberUpdated). Muting, switching the camera and ending succeed.
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

namespace Xamarin.Forms.OpenTok.Service
{
    public static class CrossOpenTok
    {
        public static OpenTokService Current { get; } = new OpenTokService();
    }

    public class OpenTokService
    {
        readonly ObservableCollection<string> _streamIds = new ObservableCollection<string>();
        int _session;
        bool _isFrontCamera = true;

        internal OpenTokService()
        {
            StreamIdCollection = new ReadOnlyObservableCollection<string>(_streamIds);
        }

        /// <summary>
        /// Raised when a subscriber's stream arrives or leaves.
        /// </summary>
        public event Action SubscriberUpdated;

        public string ApiKey { get; set; }

        public string SessionId { get; set; }

        public string UserToken { get; set; }

        public bool IsVideoPublishingEnabled { get; set; } = true;

        public bool IsAudioPublishingEnabled { get; set; } = true;

        public bool IsSessionStarted { get; private set; }

        public bool IsPublishingStarted { get; private set; }

        /// <summary>
        /// The subscribed streams of the other side.
        /// </summary>
        public ReadOnlyObservableCollection<string> StreamIdCollection { get; }

        /// <summary>
        /// Camera and microphone are granted on the device stand-in.
        /// </summary>
        public bool CheckPermissions() => true;

        public Task<bool> RequestPermissionsAsync() => Task.FromResult(true);

        /// <summary>
        /// False without an api key, session id and token.
        /// </summary>
        public bool TryStartSession()
        {
            if (string.IsNullOrWhiteSpace(ApiKey) || string.IsNullOrWhiteSpace(SessionId) || string.IsNullOrWhiteSpace(UserToken))
                return false;
            if (IsSessionStarted)
                return true;

            IsSessionStarted = true;
            IsPublishingStarted = true;

            var session = ++_session;
            Device.BeginInvokeOnMainThread(() =>
            {
                if (session != _session || !IsSessionStarted)
                    return;
                _streamIds.Add(Guid.NewGuid().ToString());
                SubscriberUpdated?.Invoke();
            });
            return true;
        }

        public void EndSession()
        {
            _session++;
            IsSessionStarted = false;
            IsPublishingStarted = false;
            if (_streamIds.Count > 0)
            {
                _streamIds.Clear();
                SubscriberUpdated?.Invoke();
            }
        }

        /// <summary>
        /// Switches between the front and the back camera.
        /// </summary>
        public void CycleCamera() => _isFrontCamera = !_isFrontCamera;
    }
}
