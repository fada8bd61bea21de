// Stand-in for the Android phone's host part: a dedicated main thread with the main looper, the
// app's context, the launch of the app's launcher activity ([Activity(MainLauncher = true)] in
// garbeRex.Patient.Droid: OnCreate(null), OnStart(), OnResume()), and its screen: one line
// "[screen] <PageType>: <Title>" each time another page is shown. Programs and tests drive the app
// through it: run code on the main thread, wait for the main looper to go idle, deliver intents,
// answer dialogs, send the app to the background and back.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Xamarin.Forms.Platform.Android;
using Page = Xamarin.Forms.Page;

namespace AndroidDevice
{
    public sealed class Device
    {
        readonly List<string> _dialogs = new List<string>();
        Thread _mainThread;
        Looper _looper;

        /// <summary>The activity on screen.</summary>
        public Activity Activity => RunOnMain(() => ActivityThread.Front);

        /// <summary>The Forms page on screen.</summary>
        public Page CurrentPage => Platform.ShownPage;

        /// <summary>The lines of the dialogs (alerts, action sheets, prompts) shown so far.</summary>
        public IReadOnlyList<string> Dialogs
        {
            get
            {
                lock (_dialogs)
                    return _dialogs.ToList();
            }
        }

        /// <summary>The exception that ended the main loop (the app crashed), or null.</summary>
        public Exception Crash { get; private set; }

        /// <summary>Starts the main thread and launches the app's launcher activity; returns once it is resumed.</summary>
        public void Start()
        {
            Platform.ShownPageChanged += OnShownPageChanged;
            PopupManager.Shown += OnDialogShown;

            var launched = new TaskCompletionSource<bool>();
            _mainThread = new Thread(() =>
            {
                Looper.PrepareMainLooper();
                _looper = Looper.MainLooper;
                Android.App.Application.Context = new Android.App.Application();
                new Handler(_looper).Post(() =>
                {
                    try
                    {
                        ActivityThread.Launch(LauncherActivity(), new Intent(Intent.ActionMain));
                        launched.TrySetResult(true);
                    }
                    catch (Exception e)
                    {
                        launched.TrySetException(e);
                        throw;
                    }
                });
                try
                {
                    Looper.Loop();
                }
                catch (Exception e)
                {
                    Crash = e;
                    Console.WriteLine($"[crash] {e}");
                }
            })
            { Name = "main", IsBackground = true };
            _mainThread.Start();
            launched.Task.GetAwaiter().GetResult();
        }

        /// <summary>Finishes the app's activities and ends the main thread.</summary>
        public void Stop()
        {
            if (_mainThread == null)
                return;
            if (Crash == null && _mainThread.IsAlive)
            {
                new Handler(_looper).Post(() =>
                {
                    foreach (var activity in ActivityThread.Activities.ToList())
                        activity.Finish();
                    new Handler(_looper).Post(() => _looper.Quit());
                });
                _mainThread.Join(TimeSpan.FromSeconds(30));
            }
            else
            {
                ActivityThread.KillProcess();
            }
            Platform.ShownPageChanged -= OnShownPageChanged;
            PopupManager.Shown -= OnDialogShown;
            while (PopupManager.Answers.TryDequeue(out _))
            {
            }
            _mainThread = null;
        }

        /// <summary>Runs the action on the main thread and waits for it.</summary>
        public void RunOnMain(Action action) => Invoke(() =>
        {
            action();
            return Task.FromResult(true);
        }, null);

        public T RunOnMain<T>(Func<T> func) => Invoke(() => Task.FromResult(func()), null);

        /// <summary>Starts the function on the main thread and waits for its task (the looper keeps running meanwhile).</summary>
        public void AwaitOnMain(Func<Task> func, TimeSpan? timeout = null) => Invoke(async () =>
        {
            await func();
            return true;
        }, timeout);

        public T AwaitOnMain<T>(Func<Task<T>> func, TimeSpan? timeout = null) => Invoke(func, timeout);

        T Invoke<T>(Func<Task<T>> func, TimeSpan? timeout)
        {
            if (Looper.MyLooper() == _looper)
                throw new InvalidOperationException("The main thread cannot wait for itself; call this from another thread.");
            ThrowIfCrashed();

            var done = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
            new Handler(_looper).Post(async () =>
            {
                try
                {
                    done.TrySetResult(await func());
                }
                catch (Exception e)
                {
                    done.TrySetException(e);
                }
            });
            Wait(done.Task, timeout ?? TimeSpan.FromSeconds(60));
            return done.Task.GetAwaiter().GetResult();
        }

        /// <summary>Waits until the main looper has had nothing to do for the quiet time (default 300ms); false on timeout.</summary>
        public bool WaitIdle(TimeSpan? timeout = null, TimeSpan? quiet = null)
        {
            var deadline = DateTime.UtcNow + (timeout ?? TimeSpan.FromSeconds(30));
            var quietTime = quiet ?? TimeSpan.FromMilliseconds(300);
            var handled = -1L;
            var quietSince = DateTime.UtcNow;
            while (DateTime.UtcNow < deadline)
            {
                ThrowIfCrashed();
                var queue = _looper.Queue;
                if (queue.IsIdle && queue.Handled == handled)
                {
                    if (DateTime.UtcNow - quietSince >= quietTime)
                        return true;
                }
                else
                {
                    handled = queue.Handled;
                    quietSince = DateTime.UtcNow;
                }
                Thread.Sleep(10);
            }
            return false;
        }

        /// <summary>Checks the condition on the main thread until it holds; false on timeout.</summary>
        public bool WaitUntil(Func<bool> condition, TimeSpan? timeout = null)
        {
            var deadline = DateTime.UtcNow + (timeout ?? TimeSpan.FromSeconds(30));
            while (DateTime.UtcNow < deadline)
            {
                if (RunOnMain(condition))
                    return true;
                Thread.Sleep(20);
            }
            return false;
        }

        /// <summary>Delivers an intent to the activity on screen (OnNewIntent), as Android does for a
        /// single-top activity; Context.StartActivity is the way for intents addressed to a class.</summary>
        public void DeliverIntent(Intent intent) => RunOnMain(() => ActivityThread.DeliverNewIntent(ActivityThread.Front, intent));

        /// <summary>Queues the user's answer to the next dialog: true/false or a button's text for an alert, a
        /// button's text for an action sheet, the text for a prompt.</summary>
        public void AnswerDialog(object answer) => PopupManager.Answers.Enqueue(answer);

        /// <summary>The user leaves the app (home button): pause and stop.</summary>
        public void Background() => RunOnMain(ActivityThread.Background);

        /// <summary>The user comes back to the app: restart, start and resume.</summary>
        public void Foreground() => RunOnMain(ActivityThread.Foreground);

        Type LauncherActivity() =>
            Assembly.Load("garbeRex.Patient.Droid").GetTypes()
                .First(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);

        void OnShownPageChanged(object sender, EventArgs e)
        {
            var page = Platform.ShownPage;
            Console.WriteLine($"[screen] {page?.GetType().Name}: {page?.Title}");
        }

        void OnDialogShown(string line)
        {
            lock (_dialogs)
                _dialogs.Add(line);
        }

        void Wait(Task task, TimeSpan timeout)
        {
            var deadline = DateTime.UtcNow + timeout;
            while (!task.Wait(50))
            {
                ThrowIfCrashed();
                if (DateTime.UtcNow > deadline)
                    throw new TimeoutException("The main thread did not finish in time.");
            }
        }

        void ThrowIfCrashed()
        {
            if (Crash != null)
                throw new InvalidOperationException("The app crashed.", Crash);
            if (_mainThread == null)
                throw new InvalidOperationException("The device is not started.");
        }
    }
}
