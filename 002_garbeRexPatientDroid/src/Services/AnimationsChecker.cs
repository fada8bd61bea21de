using Android.Provider;
using garbeRex.Patient.DependencyServices;
using garbeRex.Patient.Droid.Services;
using Xamarin.Forms;

using AndroidApp = Android.App.Application;

[assembly: Dependency(typeof(AnimationsChecker))]

namespace garbeRex.Patient.Droid.Services
{
    /// <summary>
    /// Animations are off when the system's animator duration scale is 0 (developer options or
    /// accessibility "remove animations").
    /// </summary>
    public class AnimationsChecker : IAnimationsChecker
    {
        public bool AreAnimationsEnabled =>
            Settings.Global.GetFloat(AndroidApp.Context.ContentResolver, Settings.Global.AnimatorDurationScale, 1f) != 0f;
    }
}
