// Stand-in for Android.OS: the Bundle of saved state, and the main Looper with its Handler queue
// that the host (stubs/AndroidDevice) runs on its main thread.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;

namespace Android.OS
{
    public class Bundle
    {
        readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        public ICollection<string> KeySet() => _values.Keys;

        public bool ContainsKey(string key) => _values.ContainsKey(key);

        public object Get(string key) => _values.TryGetValue(key, out var value) ? value : null;

        public string GetString(string key) => Get(key) as string;

        public void PutString(string key, string value) => _values[key] = value;
    }

    public sealed class Looper
    {
        static Looper _mainLooper;

        readonly BlockingCollection<Action> _queue = new BlockingCollection<Action>();

        public Thread Thread { get; private set; }

        public static Looper MainLooper => _mainLooper ?? (_mainLooper = new Looper { Thread = System.Threading.Thread.CurrentThread });

        public static Looper MyLooper() => _mainLooper != null && _mainLooper.Thread == System.Threading.Thread.CurrentThread ? _mainLooper : null;

        /// <summary>Makes the calling thread the main thread.</summary>
        public static void PrepareMainLooper() => _mainLooper = new Looper { Thread = System.Threading.Thread.CurrentThread };

        /// <summary>Runs the queued messages until Quit.</summary>
        public static void Loop()
        {
            foreach (var action in MainLooper._queue.GetConsumingEnumerable())
                action();
        }

        /// <summary>Runs what is queued now, without waiting; true when something ran.</summary>
        public bool RunPending()
        {
            var ran = false;
            while (_queue.TryTake(out var action))
            {
                action();
                ran = true;
            }
            return ran;
        }

        public void Quit() => _queue.CompleteAdding();

        internal void Enqueue(Action action) => _queue.Add(action);
    }

    public class Handler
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
            new Timer(_ => _looper.Enqueue(action), null, delayMillis, Timeout.Infinite);
            return true;
        }
    }
}
