// Stand-in for Android.OS: the Bundle of extras and saved state, the Build version of the device,
// and the main Looper with its Handler queue that the host (stubs/AndroidDevice) runs on its main
// thread; that thread's SynchronizationContext posts to the queue, as on a phone.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;

namespace Android.OS
{
    /// <summary>A value that can travel in a Bundle or an Intent (Uris do).</summary>
    public interface IParcelable
    {
    }

    public class Bundle : Java.Lang.Object
    {
        readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        public bool IsEmpty => _values.Count == 0;

        public ICollection<string> KeySet() => _values.Keys;

        public bool ContainsKey(string key) => _values.ContainsKey(key);

        public object Get(string key) => _values.TryGetValue(key, out var value) ? value : null;

        public string GetString(string key) => Get(key) as string;

        public int GetInt(string key) => Get(key) is int value ? value : 0;

        public void PutString(string key, string value) => _values[key] = value;

        internal void Put(string key, object value) => _values[key] = value;
    }

    public enum BuildVersionCodes
    {
        Lollipop = 21,
        M = 23,
        N = 24,
        O = 26,
        P = 28,
        Q = 29
    }

    public static class Build
    {
        public static class VERSION
        {
            /// <summary>The device runs Android 10.</summary>
            public static BuildVersionCodes SdkInt => BuildVersionCodes.Q;
        }
    }

    public class CancellationSignal : Java.Lang.Object
    {
        public bool IsCanceled { get; private set; }

        public void Cancel() => IsCanceled = true;
    }

    public class ParcelFileDescriptor : Java.Lang.Object
    {
        internal ParcelFileDescriptor(string path) => FileDescriptor = new Java.IO.FileDescriptor(path);

        public Java.IO.FileDescriptor FileDescriptor { get; }
    }

    /// <summary>The queue of a Looper.</summary>
    public sealed class MessageQueue
    {
        readonly BlockingCollection<Action> _messages = new BlockingCollection<Action>();
        int _running;
        long _handled;

        /// <summary>True when no message waits and none is running.</summary>
        public bool IsIdle => _messages.Count == 0 && Volatile.Read(ref _running) == 0;

        /// <summary>How many messages were queued so far; it changes whenever the queue does something.</summary>
        public long Handled => Interlocked.Read(ref _handled);

        internal void Enqueue(Action action)
        {
            Interlocked.Increment(ref _handled);
            // After Quit a message is dropped, as Android drops one sent to a Handler on a dead thread.
            try
            {
                _messages.Add(action);
            }
            catch (InvalidOperationException)
            {
            }
        }

        internal bool TryTake(out Action action, int millisecondsTimeout)
        {
            try
            {
                return _messages.TryTake(out action, millisecondsTimeout);
            }
            catch (InvalidOperationException)
            {
                action = null;
                return false;
            }
        }

        internal bool IsCompleted => _messages.IsCompleted;

        internal void Run(Action action)
        {
            Interlocked.Increment(ref _running);
            try
            {
                action();
            }
            finally
            {
                Interlocked.Decrement(ref _running);
            }
        }

        internal void Quit() => _messages.CompleteAdding();
    }

    public sealed class Looper
    {
        static Looper _mainLooper;

        Looper(Thread thread)
        {
            Thread = thread;
            Queue = new MessageQueue();
        }

        public Thread Thread { get; }

        public MessageQueue Queue { get; }

        public static Looper MainLooper => _mainLooper ?? (_mainLooper = new Looper(System.Threading.Thread.CurrentThread));

        public static Looper MyLooper() => _mainLooper != null && _mainLooper.Thread == System.Threading.Thread.CurrentThread ? _mainLooper : null;

        /// <summary>Makes the calling thread the main thread; awaits on it come back through its queue.</summary>
        public static void PrepareMainLooper()
        {
            _mainLooper = new Looper(System.Threading.Thread.CurrentThread);
            SynchronizationContext.SetSynchronizationContext(new LooperSynchronizationContext(_mainLooper));
        }

        /// <summary>Runs the main looper's messages until Quit. A message that throws ends the loop, as it ends the app on a phone.</summary>
        public static void Loop()
        {
            var looper = MainLooper;
            while (!looper.Queue.IsCompleted)
            {
                if (looper.Queue.TryTake(out var action, Timeout.Infinite))
                    looper.Queue.Run(action);
            }
        }

        public void Quit() => Queue.Quit();

        internal void Enqueue(Action action) => Queue.Enqueue(action);
    }

    public class Handler : Java.Lang.Object
    {
        readonly Looper _looper;

        public Handler() : this(Looper.MainLooper) { }

        public Handler(Looper looper) => _looper = looper;

        public Looper Looper => _looper;

        public bool Post(Action action)
        {
            _looper.Enqueue(action);
            return true;
        }

        public bool PostDelayed(Action action, long delayMillis)
        {
            Timer timer = null;
            timer = new Timer(_ =>
            {
                timer.Dispose();
                _looper.Enqueue(action);
            });
            timer.Change(delayMillis, Timeout.Infinite);
            return true;
        }
    }

    /// <summary>Continuations of awaits made on the looper's thread are posted back to its queue.</summary>
    sealed class LooperSynchronizationContext : SynchronizationContext
    {
        readonly Looper _looper;

        public LooperSynchronizationContext(Looper looper) => _looper = looper;

        public override void Post(SendOrPostCallback d, object state) => _looper.Enqueue(() => d(state));

        public override void Send(SendOrPostCallback d, object state)
        {
            if (Looper.MyLooper() == _looper)
            {
                d(state);
                return;
            }

            using (var done = new ManualResetEventSlim())
            {
                _looper.Enqueue(() =>
                {
                    try
                    {
                        d(state);
                    }
                    finally
                    {
                        done.Set();
                    }
                });
                done.Wait();
            }
        }

        public override SynchronizationContext CreateCopy() => this;
    }
}
