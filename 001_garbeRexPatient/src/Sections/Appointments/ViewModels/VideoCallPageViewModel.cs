using garbeRex.Patient.Business.Models;
using garbeRex.Patient.Business.Repositories;
using garbeRex.Patient.Business.Translations;
using garbeRex.Patient.Configs;
using garbeRex.Patient.Models;
using garbeRex.Patient.Services;
using garbeRex.Patient.ViewModels;
using garbeRex.Shared.Commands;
using garbeRex.Shared.Utils;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.OpenTok.Service;

namespace garbeRex.Patient.Sections.Appointments.ViewModels
{
    /// <summary>
    /// View model for an answered video call: runs the OpenTok session of the call, switches the
    /// microphone and camera, and stores the call once it ends.
    /// </summary>
    public class VideoCallPageViewModel : ViewModelBase
    {
        private bool _isInitialized;
        private bool _isCallEnded;
        private bool _isSubscriberVisible;
        private bool _isBusy;
        private string _elapsed;
        private bool _isMicrophoneOff;
        private bool _isCameraOff;
        private CrossVoipEventArgs _voip;
        private DateTime _date;
        private DateTime? _connectedAt;

        private TapCommand _changeMicrophoneStateCommand;
        private TapCommand _changeCameraStateCommand;
        private TapCommand _swapCameraCommand;
        private TapCommand _endCallCommand;

        #region Properties

        public bool IsSubscriberVisible
        {
            get { return _isSubscriberVisible; }
            set
            {
                _isSubscriberVisible = value;
                RaisePropertyChanged(nameof(IsSubscriberVisible));
            }
        }

        public bool IsBusy
        {
            get { return _isBusy; }
            set
            {
                _isBusy = value;
                RaisePropertyChanged(nameof(IsBusy));
            }
        }

        /// <summary>
        /// Time since the physician joined, e.g. "00:02:15".
        /// </summary>
        public string Elapsed
        {
            get { return _elapsed; }
            set
            {
                _elapsed = value;
                RaisePropertyChanged(nameof(Elapsed));
            }
        }

        public bool IsMicrophoneOff
        {
            get { return _isMicrophoneOff; }
            set
            {
                _isMicrophoneOff = value;
                RaisePropertyChanged(nameof(IsMicrophoneOff));
            }
        }

        public bool IsCameraOff
        {
            get { return _isCameraOff; }
            set
            {
                _isCameraOff = value;
                RaisePropertyChanged(nameof(IsCameraOff));
            }
        }

        #endregion

        /// <summary>
        /// Expects the answered call under "voip". The page calls this on every appearance; the
        /// session is started only on the first.
        /// </summary>
        public override async void OnNavigatedTo(NavigationParameters parameters)
        {
            if (_isInitialized)
            {
                return;
            }
            _isInitialized = true;

            _voip = (CrossVoipEventArgs)parameters["voip"];
            _date = DateTime.Now;
            IsBusy = true;

            // Without camera and microphone access the call cannot run, so the page is left.
            if (!CrossOpenTokExtension.Current.CheckPermissions() && !await CrossOpenTokExtension.Current.RequestPermissionsAsync())
            {
                await Shell.Current.DisplayAlert(TextResource.Warning, TextResource.CameraPermissionRequired, TextResource.Close);
                await Shell.Current.Navigation.PopAsync();
                return;
            }

            CrossOpenTok.Current.ApiKey = VoipConfig.OPENTOK_API_KEY;
            CrossOpenTok.Current.SessionId = _voip.SessionId;
            CrossOpenTok.Current.UserToken = _voip.Token;

            CrossOpenTokExtension.Current.SubscriberUpdated += OnSubscriberUpdated;
            CrossOpenTokExtension.Current.StartSession();
        }

        /// <summary>
        /// The physician's stream has arrived or left: the video is shown while a stream is there,
        /// and the call time starts when the first one arrives.
        /// </summary>
        private void OnSubscriberUpdated(SubscriberUpdatedEventArgs args)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                IsSubscriberVisible = CrossOpenTok.Current.StreamIdCollection.Count > 0;

                if (IsSubscriberVisible && _connectedAt == null)
                {
                    IsBusy = false;
                    _connectedAt = DateTime.Now;
                    Elapsed = TimeSpan.Zero.ToString(@"hh\:mm\:ss");
                    // The timer stops itself once the call has ended.
                    Device.StartTimer(TimeSpan.FromSeconds(1), () =>
                    {
                        Elapsed = DateTime.Now.Subtract(_connectedAt.Value).ToString(@"hh\:mm\:ss");
                        return !_isCallEnded;
                    });
                }
            });
        }

        public TapCommand ChangeMicrophoneStateCommand => _changeMicrophoneStateCommand ?? (_changeMicrophoneStateCommand = new TapCommand(ChangeMicrophoneState, 300));

        private void ChangeMicrophoneState()
        {
            IsMicrophoneOff = !IsMicrophoneOff;
            CrossOpenTok.Current.IsAudioPublishingEnabled = !IsMicrophoneOff;
        }

        public TapCommand ChangeCameraStateCommand => _changeCameraStateCommand ?? (_changeCameraStateCommand = new TapCommand(ChangeCameraState, 300));

        private void ChangeCameraState()
        {
            IsCameraOff = !IsCameraOff;
            CrossOpenTok.Current.IsVideoPublishingEnabled = !IsCameraOff;
        }

        public TapCommand SwapCameraCommand => _swapCameraCommand ?? (_swapCameraCommand = new TapCommand(() => CrossOpenTok.Current.CycleCamera(), 300));

        public TapCommand EndCallCommand => _endCallCommand ?? (_endCallCommand = new TapCommand(async () => await EndCall(), 1000));

        private async Task EndCall()
        {
            await EndCallAsync();
            await Shell.Current.Navigation.PopAsync();
        }

        /// <summary>
        /// Leaving the page any other way, e.g. with the back button, also ends the call.
        /// </summary>
        public override async void OnDisposed()
        {
            await EndCallAsync();
        }

        /// <summary>
        /// Runs once: closes the session and the platform call, then stores the call for the
        /// appointments list. The duration counts from the physician joining, zero if they never
        /// did.
        /// </summary>
        private async Task EndCallAsync()
        {
            if (_isCallEnded || _voip == null)
            {
                return;
            }
            _isCallEnded = true;

            try
            {
                CrossOpenTokExtension.Current.SubscriberUpdated -= OnSubscriberUpdated;
                CrossOpenTokExtension.Current.EndSession();
                CrossVoip.Current.EndPlatformCall();

                var videoCall = new VideoCall
                {
                    PatientId = App.Patient.Id,
                    // The caller arrives as the physician's JSON, as the call push carries it.
                    Physician = JsonUtils.Deserialize<Physician>(_voip.CallFrom),
                    SessionId = _voip.SessionId,
                    Date = _date,
                    Duration = _connectedAt.HasValue ? DateTime.Now.Subtract(_connectedAt.Value) : TimeSpan.Zero
                };
                await VideoCallRepository.SaveAsync(videoCall, App.Patient.Id);
            }
            catch (Exception ex)
            {
                AppCenter.Current.LogException(ex);
            }
        }
    }
}
