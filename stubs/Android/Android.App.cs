// Stand-in for Android.App: the Activity and Application of the app, the attributes that declare
// them, the device's notification shade (NotificationManager, PendingIntent), and ActivityThread,
// the device's part that creates activities, drives their lifecycle on the main looper, delivers
// intents and broadcasts, and answers StartActivityForResult with the device's document picker
// (the file named by GARBEREX_DEVICE_PICK; unset, the user cancels).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;

namespace Android.App
{
    public enum Result
    {
        Canceled = 0,
        Ok = -1,
        FirstUser = 1
    }

    public class Activity : Context
    {
        public Activity() => Window = new Window(this);

        public Intent Intent { get; set; } = new Intent();

        public Window Window { get; }

        public Application Application => Application.Context as Application;

        public bool IsFinishing { get; internal set; }

        protected internal virtual void OnCreate(Bundle savedInstanceState) { }

        protected internal virtual void OnStart() { }

        protected internal virtual void OnRestart() { }

        protected internal virtual void OnResume() { }

        protected internal virtual void OnPause() { }

        protected internal virtual void OnStop() { }

        protected internal virtual void OnDestroy() { }

        protected internal virtual void OnNewIntent(Intent intent) { }

        protected internal virtual void OnActivityResult(int requestCode, Result resultCode, Intent data) { }

        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults) { }

        public void StartActivityForResult(Intent intent, int requestCode) => ActivityThread.StartActivityForResult(this, intent, requestCode);

        public void Finish() => ActivityThread.Finish(this);

        /// <summary>The headless phone draws no views.</summary>
        public void SetContentView(View view) { }
    }

    public class Application : Context
    {
        readonly List<IActivityLifecycleCallbacks> _callbacks = new List<IActivityLifecycleCallbacks>();

        public static Context Context { get; set; }

        public void RegisterActivityLifecycleCallbacks(IActivityLifecycleCallbacks callback) => _callbacks.Add(callback);

        internal static void Notify(Action<IActivityLifecycleCallbacks> call)
        {
            if (Context is Application application)
                foreach (var callback in application._callbacks.ToList())
                    call(callback);
        }

        public interface IActivityLifecycleCallbacks
        {
            void OnActivityCreated(Activity activity, Bundle savedInstanceState);

            void OnActivityStarted(Activity activity);

            void OnActivityResumed(Activity activity);

            void OnActivityPaused(Activity activity);

            void OnActivityStopped(Activity activity);

            void OnActivitySaveInstanceState(Activity activity, Bundle outState);

            void OnActivityDestroyed(Activity activity);
        }
    }

    /// <summary>The device's activity manager. Every call runs on the main looper's thread.</summary>
    public static class ActivityThread
    {
        static readonly List<Activity> _activities = new List<Activity>();

        /// <summary>The activities of the app's task, the one on screen last.</summary>
        public static IReadOnlyList<Activity> Activities => _activities;

        public static Activity Front => _activities.LastOrDefault();

        /// <summary>Creates the activity for the intent and brings it on screen.</summary>
        public static Activity Launch(Type activityType, Intent intent)
        {
            var previous = Front;
            if (previous != null)
                Pause(previous);

            var activity = (Activity)Activator.CreateInstance(activityType);
            activity.Intent = intent ?? new Intent();
            _activities.Add(activity);
            // OnCreate always gets a null bundle in this stub, and nothing raises
            // OnActivitySaveInstanceState, whereas Android passes the saved state to an activity
            // it recreates.
            activity.OnCreate(null);
            Application.Notify(c => c.OnActivityCreated(activity, null));
            activity.OnStart();
            Application.Notify(c => c.OnActivityStarted(activity));
            activity.OnResume();
            Application.Notify(c => c.OnActivityResumed(activity));

            if (previous != null)
                Stop(previous);
            return activity;
        }

        /// <summary>The app goes to the background (home button).</summary>
        public static void Background()
        {
            var activity = Front;
            if (activity == null)
                return;
            // Going to the background here only pauses and stops; unlike Android, no
            // OnActivitySaveInstanceState callback is raised.
            Pause(activity);
            Stop(activity);
        }

        /// <summary>The app comes back to the foreground.</summary>
        public static void Foreground()
        {
            var activity = Front;
            if (activity == null)
                return;
            Restart(activity);
            Resume(activity);
        }

        /// <summary>Delivers an intent to a running activity (launch mode single top/task).</summary>
        public static void DeliverNewIntent(Activity activity, Intent intent)
        {
            var onScreen = activity == Front;
            if (onScreen)
                Pause(activity);
            activity.OnNewIntent(intent);
            if (onScreen)
                Resume(activity);
        }

        /// <summary>Context.StartActivity: a running single-top/-task activity of the intent's class gets it
        /// through OnNewIntent and comes to the front; otherwise a new activity is launched.</summary>
        public static void StartActivity(Intent intent)
        {
            new Handler(Looper.MainLooper).Post(() =>
            {
                // Only intents that name a class resolve in this stub; Android also matches
                // implicit intents against declared intent filters, and the NewTask, ClearTop and
                // ExcludeFromRecents flags change nothing here.
                var type = intent.ComponentType ?? throw new ActivityNotFoundException($"No Activity found to handle {intent.Action}");
                var launchMode = type.GetCustomAttribute<ActivityAttribute>()?.LaunchMode ?? LaunchMode.Multiple;
                var running = _activities.LastOrDefault(a => a.GetType() == type);
                if (running != null && (launchMode != LaunchMode.Multiple || (intent.Flags & ActivityFlags.SingleTop) != 0))
                {
                    // A single-top activity that is not on top is reused and moved to the front
                    // here, while Android creates a new instance in that case; for single task,
                    // Android also destroys the activities above the reused one instead of
                    // reordering them.
                    if (running != Front)
                    {
                        var previous = Front;
                        Pause(previous);
                        _activities.Remove(running);
                        _activities.Add(running);
                        Restart(running);
                        running.OnNewIntent(intent);
                        Resume(running);
                        Stop(previous);
                    }
                    else
                    {
                        DeliverNewIntent(running, intent);
                    }
                    return;
                }
                Launch(type, intent);
            });
        }

        /// <summary>The device's document picker covers the activity and answers with the picked file.</summary>
        public static void StartActivityForResult(Activity caller, Intent intent, int requestCode)
        {
            var target = intent.Action == Intent.ActionChooser ? (Intent)intent.Extras.Get(Intent.ExtraIntent) : intent;
            // Only the open-document action, direct or wrapped in a chooser, has an answering
            // activity in this stub; Android resolves any installed activity that matches the
            // intent.
            if (target.Action != Intent.ActionOpenDocument)
                throw new ActivityNotFoundException($"No Activity found to handle {target.Action}");

            new Handler(Looper.MainLooper).Post(() =>
            {
                Pause(caller);
                Stop(caller);

                var pick = Environment.GetEnvironmentVariable("GARBEREX_DEVICE_PICK");
                Intent data = null;
                var result = Result.Canceled;
                if (!string.IsNullOrWhiteSpace(pick) && File.Exists(pick))
                {
                    data = new Intent { Data = Android.Net.Uri.FromFile(new Java.IO.File(Path.GetFullPath(pick))) };
                    result = Result.Ok;
                }
                Console.WriteLine(result == Result.Ok ? $"[device] picker: {data.Data}" : "[device] picker: cancelled");

                Restart(caller);
                caller.OnActivityResult(requestCode, result, data);
                Resume(caller);
            });
        }

        /// <summary>Delivers a broadcast to a new instance of the intent's receiver class.</summary>
        public static void SendBroadcast(Context context, Intent intent)
        {
            new Handler(Looper.MainLooper).Post(() =>
            {
                // Only explicit broadcasts reach a receiver here, created from the intent's class;
                // Android also delivers to receivers whose intent filters match the action.
                var receiver = (BroadcastReceiver)Activator.CreateInstance(intent.ComponentType);
                receiver.OnReceive(context, intent);
            });
        }

        /// <summary>The app's process dies (as after a crash): its activities are gone, without callbacks.</summary>
        public static void KillProcess() => _activities.Clear();

        public static void Finish(Activity activity)
        {
            new Handler(Looper.MainLooper).Post(() =>
            {
                if (!_activities.Contains(activity))
                    return;
                activity.IsFinishing = true;
                var wasFront = activity == Front;
                Pause(activity);
                _activities.Remove(activity);
                if (wasFront && Front != null)
                {
                    Restart(Front);
                    Resume(Front);
                }
                Stop(activity);
                activity.OnDestroy();
                Application.Notify(c => c.OnActivityDestroyed(activity));
            });
        }

        static void Pause(Activity activity)
        {
            activity.OnPause();
            Application.Notify(c => c.OnActivityPaused(activity));
        }

        static void Stop(Activity activity)
        {
            activity.OnStop();
            Application.Notify(c => c.OnActivityStopped(activity));
        }

        static void Restart(Activity activity)
        {
            activity.OnRestart();
            activity.OnStart();
            Application.Notify(c => c.OnActivityStarted(activity));
        }

        static void Resume(Activity activity)
        {
            activity.OnResume();
            Application.Notify(c => c.OnActivityResumed(activity));
        }
    }

    public class ActivityNotFoundException : Java.Lang.RuntimeException
    {
        public ActivityNotFoundException(string message) : base(message) { }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }

        public string Icon { get; set; }

        public string Theme { get; set; }

        public bool MainLauncher { get; set; }

        public bool Exported { get; set; }

        public string Name { get; set; }

        public ConfigChanges ConfigurationChanges { get; set; }

        public LaunchMode LaunchMode { get; set; }

        public ScreenOrientation ScreenOrientation { get; set; }

        public bool ShowWhenLocked { get; set; }

        public bool TurnScreenOn { get; set; }

        public bool ExcludeFromRecents { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions) => Actions = actions;

        public string[] Actions { get; }

        public string[] Categories { get; set; }

        public string[] DataMimeTypes { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class BroadcastReceiverAttribute : Attribute
    {
        public bool Enabled { get; set; }

        public bool Exported { get; set; }

        public string Name { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ServiceAttribute : Attribute
    {
        public string Name { get; set; }

        public string Permission { get; set; }

        public bool Exported { get; set; }
    }

    public enum NotificationImportance
    {
        Low = 2,
        Default = 3,
        High = 4,
        Max = 5
    }

    public class NotificationChannel : Java.Lang.Object
    {
        public NotificationChannel(string id, string name, NotificationImportance importance)
        {
            Id = id;
            Name = name;
            Importance = importance;
        }

        public string Id { get; }

        public string Name { get; }

        public NotificationImportance Importance { get; }

        public string Description { get; set; }
    }

    public class Notification : Java.Lang.Object
    {
        public string ChannelId { get; internal set; }

        public string Title { get; internal set; }

        public string Text { get; internal set; }

        public string Category { get; internal set; }

        public int Priority { get; internal set; }

        public bool Ongoing { get; internal set; }

        public Android.Net.Uri Sound { get; internal set; }

        public PendingIntent ContentIntent { get; internal set; }

        public PendingIntent FullScreenIntent { get; internal set; }

        public Action[] Actions { get; internal set; } = new Action[0];

        public class Action : Java.Lang.Object
        {
            public Action(int icon, string title, PendingIntent intent)
            {
                Icon = icon;
                Title = title;
                ActionIntent = intent;
            }

            public int Icon { get; }

            public string Title { get; }

            public PendingIntent ActionIntent { get; }
        }
    }

    /// <summary>The device's notification shade: each posted notification prints one line.</summary>
    public class NotificationManager : Java.Lang.Object
    {
        readonly Dictionary<string, NotificationChannel> _channels = new Dictionary<string, NotificationChannel>();
        readonly Dictionary<int, Notification> _active = new Dictionary<int, Notification>();

        internal static NotificationManager Device { get; } = new NotificationManager();

        public void CreateNotificationChannel(NotificationChannel channel)
        {
            lock (_channels)
                _channels[channel.Id] = channel;
        }

        public NotificationChannel GetNotificationChannel(string channelId)
        {
            lock (_channels)
                return _channels.TryGetValue(channelId, out var channel) ? channel : null;
        }

        /// <summary>Posts the notification; on Android 8+ one on a channel that was never created is not shown.</summary>
        public void Notify(int id, Notification notification)
        {
            if (GetNotificationChannel(notification.ChannelId) == null)
            {
                Console.WriteLine($"[notification] not posted: no channel \"{notification.ChannelId}\"");
                return;
            }

            lock (_active)
                _active[id] = notification;
            var actions = notification.Actions.Length == 0 ? "" : " [" + string.Join("|", notification.Actions.Select(a => a.Title)) + "]";
            Console.WriteLine($"[notification] {notification.Title}: {notification.Text}{actions}");
        }

        public void Cancel(int id)
        {
            lock (_active)
                _active.Remove(id);
        }
    }

    [Flags]
    public enum PendingIntentFlags
    {
        OneShot = 0x40000000,
        CancelCurrent = 0x10000000,
        UpdateCurrent = 0x08000000,
        Immutable = 0x04000000
    }

    /// <summary>An intent the device sends later on the app's behalf. Asking again with the same request code
    /// and an equal intent (action, data, class) gives the same PendingIntent; UpdateCurrent replaces its extras.</summary>
    public class PendingIntent : Java.Lang.Object
    {
        static readonly List<PendingIntent> _all = new List<PendingIntent>();

        readonly bool _broadcast;
        readonly Context _context;
        readonly int _requestCode;

        PendingIntent(Context context, bool broadcast, int requestCode, Intent intent)
        {
            _context = context;
            _broadcast = broadcast;
            _requestCode = requestCode;
            Intent = intent;
        }

        internal Intent Intent { get; private set; }

        public static PendingIntent GetBroadcast(Context context, int requestCode, Intent intent, PendingIntentFlags flags) => Get(context, true, requestCode, intent, flags);

        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags) => Get(context, false, requestCode, intent, flags);

        static PendingIntent Get(Context context, bool broadcast, int requestCode, Intent intent, PendingIntentFlags flags)
        {
            lock (_all)
            {
                // The match compares action, data and class only; Android's intent matching also
                // compares the MIME type and categories, so here intents that differ only in those
                // share one PendingIntent.
                var existing = _all.FirstOrDefault(p => p._broadcast == broadcast && p._requestCode == requestCode
                    && p.Intent.Action == intent.Action && p.Intent.ComponentType == intent.ComponentType && Equals(p.Intent.Data?.ToString(), intent.Data?.ToString()));
                // OneShot and Immutable are ignored in this stub, so a OneShot PendingIntent can
                // be sent again, unlike on Android.
                if (existing != null && (flags & PendingIntentFlags.CancelCurrent) == 0)
                {
                    if ((flags & PendingIntentFlags.UpdateCurrent) != 0)
                        existing.Intent = intent;
                    return existing;
                }

                if (existing != null)
                    _all.Remove(existing);
                var created = new PendingIntent(context, broadcast, requestCode, intent);
                _all.Add(created);
                return created;
            }
        }

        public void Send()
        {
            if (_broadcast)
                _context.SendBroadcast(Intent);
            else
                _context.StartActivity(Intent);
        }
    }
}
