// Stand-in for Android.Content and Android.App: the Context, Activity and Application of the app,
// and Intents that carry their action, data and extras.
using System.Collections.Generic;
using Android.OS;

namespace Android.Content
{
    public class Context
    {
        public virtual string PackageName => "garbeRex.Patient";
    }

    public class Intent
    {
        public Intent() { }

        public Intent(string action) => Action = action;

        public string Action { get; set; }

        public Bundle Extras { get; } = new Bundle();

        public string GetStringExtra(string name) => Extras.GetString(name);

        public bool HasExtra(string name) => Extras.ContainsKey(name);

        public Intent PutExtra(string name, string value)
        {
            Extras.PutString(name, value);
            return this;
        }
    }
}

namespace Android.App
{
    public class Activity : Android.Content.Context
    {
        public Android.Content.Intent Intent { get; set; } = new Android.Content.Intent();

        protected virtual void OnCreate(Bundle savedInstanceState) { }

        protected virtual void OnStart() { }

        protected virtual void OnResume() { }

        protected virtual void OnPause() { }

        protected virtual void OnStop() { }

        protected virtual void OnNewIntent(Android.Content.Intent intent) { }
    }

    public class Application : Android.Content.Context
    {
        public static Android.Content.Context Context { get; set; }
    }
}

namespace Android.Content.PM
{
    public enum Permission
    {
        Denied = -1,
        Granted = 0
    }
}
