// Stand-in for Plugin.CurrentActivity: keeps the app's activity on screen, following the activities'
// lifecycle through the Application's lifecycle callbacks, as the plugin does.
using Android.App;
using Android.Content;
using Android.OS;

namespace Plugin.CurrentActivity
{
    public static class CrossCurrentActivity
    {
        public static ICurrentActivity Current { get; } = new CurrentActivityImplementation();
    }

    public interface ICurrentActivity
    {
        Activity Activity { get; set; }

        Context AppContext { get; }

        void Init(Application application);

        void Init(Activity activity, Bundle bundle);
    }

    public class CurrentActivityImplementation : Java.Lang.Object, ICurrentActivity, Application.IActivityLifecycleCallbacks
    {
        bool _registered;

        /// <summary>
        /// The stub holds the activity by a strong reference, unlike the plugin, which keeps it
        /// through a weak reference.
        /// </summary>
        public Activity Activity { get; set; }

        public Context AppContext => Application.Context;

        public void Init(Application application)
        {
            if (_registered || application == null)
                return;
            application.RegisterActivityLifecycleCallbacks(this);
            _registered = true;
        }

        public void Init(Activity activity, Bundle bundle)
        {
            Init(activity.Application);
            Activity = activity;
        }

        public void OnActivityCreated(Activity activity, Bundle savedInstanceState) => Activity = activity;

        public void OnActivityResumed(Activity activity) => Activity = activity;

        public void OnActivityStarted(Activity activity) => Activity = activity;

        public void OnActivityPaused(Activity activity) { }

        public void OnActivityStopped(Activity activity) { }

        public void OnActivitySaveInstanceState(Activity activity, Bundle outState) { }

        public void OnActivityDestroyed(Activity activity) { }
    }
}
