using garbeRex.Patient.DependencyServices;
using garbeRex.Patient.Droid.Services.Brightness;
using Xamarin.Essentials;
using Xamarin.Forms;

[assembly: Dependency(typeof(BrightnessService))]
namespace garbeRex.Patient.Droid.Services.Brightness
{
    /// <summary>
    /// Window attributes must change on the UI thread, so each call is posted to the main thread.
    /// </summary>
    public class BrightnessService : IBrightness
    {
        public void SetBrightness(float brightness)
        {
            var brightnesssManager = new DefaultBrightnessManager();
            // The argument is ignored. Brightness is always set to full (100).
            MainThread.BeginInvokeOnMainThread(() => brightnesssManager.Set(100f));
        }

        public void ResetBrightness()
        {
            var brightnesssManager = new DefaultBrightnessManager();
            MainThread.BeginInvokeOnMainThread(() => brightnesssManager.Reset());
        }
    }
}
