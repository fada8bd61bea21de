// Stand-in for Xamarin.Forms.Platform.Android.FormsAppCompatActivity: the activity that hosts a
// Forms application. LoadApplication makes it the current application and shows its main page
// through the Platform; the activity lifecycle maps to the application's start (create → start),
// sleep (pause → stop) and resume (restart → start), as on Android.
using System;
using System.ComponentModel;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;

namespace Xamarin.Forms.Platform.Android
{
    /// <summary>
    /// Derives from Activity here, not from AppCompatActivity as Forms does, and the back button is
    /// never passed on to the Forms pages.
    /// </summary>
    public class FormsAppCompatActivity : Activity
    {
        Xamarin.Forms.Application _application;
        LifecycleState _currentState = LifecycleState.Uninitialized;
        LifecycleState _previousState = LifecycleState.Uninitialized;
        bool _activityCreated;

        protected FormsAppCompatActivity() => PopupManager.Subscribe(this);

        internal Platform Platform { get; private set; }

        protected void LoadApplication(Xamarin.Forms.Application application)
        {
            if (!_activityCreated)
                throw new InvalidOperationException("Activity OnCreate was not called prior to loading the application. Did you forget a base.OnCreate call?");

            if (_application != null)
                _application.PropertyChanged -= AppOnPropertyChanged;

            _application = application ?? throw new ArgumentNullException(nameof(application));
            Xamarin.Forms.Application.SetCurrentApplication(application);
            CheckForAppLink(Intent);
            application.PropertyChanged += AppOnPropertyChanged;
            SetMainPage();
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            _activityCreated = true;
            base.OnCreate(savedInstanceState);
            Xamarin.Forms.Application.ClearCurrent();
            SetState(LifecycleState.OnCreate);
            Window.AddFlags(WindowManagerFlags.DrawsSystemBarBackgrounds);
        }

        protected override void OnStart()
        {
            base.OnStart();
            SetState(LifecycleState.OnStart);
        }

        protected override void OnRestart()
        {
            base.OnRestart();
            SetState(LifecycleState.OnRestart);
        }

        protected override void OnResume()
        {
            base.OnResume();
            SetState(LifecycleState.OnResume);
            Platform?.OnResume();
        }

        protected override void OnPause()
        {
            Platform?.OnPause();
            base.OnPause();
            SetState(LifecycleState.OnPause);
        }

        protected override void OnStop()
        {
            base.OnStop();
            SetState(LifecycleState.OnStop);
        }

        protected override void OnDestroy()
        {
            if (_application != null)
                _application.PropertyChanged -= AppOnPropertyChanged;
            PopupManager.Unsubscribe(this);
            Platform?.Dispose();
            base.OnDestroy();
        }

        protected override void OnNewIntent(Intent intent)
        {
            base.OnNewIntent(intent);
            CheckForAppLink(intent);
        }

        void SetState(LifecycleState state)
        {
            _previousState = _currentState;
            _currentState = state;

            if (_application == null)
                return;
            if (_previousState == LifecycleState.OnCreate && _currentState == LifecycleState.OnStart)
                _application.SendStart();
            else if (_previousState == LifecycleState.OnRestart && _currentState == LifecycleState.OnStart)
                _application.SendResume();
            else if (_previousState == LifecycleState.OnPause && _currentState == LifecycleState.OnStop)
                _application.SendSleep();
        }

        void AppOnPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            if (args.PropertyName == nameof(Xamarin.Forms.Application.MainPage))
                SetMainPage();
        }

        void CheckForAppLink(Intent intent)
        {
            if (intent?.Action != Intent.ActionView || intent.Data == null)
                return;
            _application?.SendOnAppLinkRequestReceived(new Uri(intent.Data.ToString()));
        }

        void SetMainPage()
        {
            if (!Forms.IsInitialized)
                throw new InvalidOperationException("Call Forms.Init (Activity, Bundle) before this");

            if (Platform == null)
                Platform = new Platform(this);
            Platform.SetPage(_application.MainPage);
        }

        enum LifecycleState
        {
            Uninitialized,
            OnCreate,
            OnStart,
            OnResume,
            OnPause,
            OnStop,
            OnRestart,
            OnDestroy
        }
    }
}
