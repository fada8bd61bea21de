/*
 * Implements IBrightness for Android by forwarding to a DefaultBrightnessManager, posting each
 * change to the main thread because window attributes belong to the UI thread.
 */
using garbeRex.Patient.DependencyServices;
using garbeRex.Patient.Droid.Services.Brightness;
using Xamarin.Essentials;
using Xamarin.Forms;

[assembly: Dependency(typeof(BrightnessService))]
namespace garbeRex.Patient.Droid.Services.Brightness
{
    public class BrightnessService : IBrightness
    {
        public void SetBrightness(float brightness)
        {
            var brightnessManager = new DefaultBrightnessManager();
            MainThread.BeginInvokeOnMainThread(() => brightnessManager.Set(100f));
        }

        public void ResetBrightness()
        {
            var brightnessManager = new DefaultBrightnessManager();
            // Reset hands the window back to the system brightness setting.
            MainThread.BeginInvokeOnMainThread(() => brightnessManager.Reset());
        }
    }
}
