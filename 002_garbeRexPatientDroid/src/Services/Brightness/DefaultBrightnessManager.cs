/*
 * Changes the screen brightness override of the current activity's window. Set takes a percentage
 * and converts it to the window's 0 to 1 scale, while Reset writes -1, which Android treats as no
 * override, so the system brightness applies again. Both paths go through GetCurrentWindow and
 * SetWindowAttributes, which are virtual so a subclass can replace the window source or the write.
 */
using System;
using Android.Provider;
using Android.Views;
using garbeRex.Patient.Services;
using Xamarin.Essentials;

namespace garbeRex.Patient.Droid.Services.Brightness
{
    public class DefaultBrightnessManager
    {
        public void Set(float brightness)
        {
            // For example, 100 gives 1.0 and 50 gives 0.5.
            float windowBrightness = brightness / 100f;
            SetBrightness(windowBrightness);
        }

        public void Reset()
        {
            ResetBrightness(-1f);
        }

        protected virtual Window GetCurrentWindow() => Platform.CurrentActivity.Window;

        protected virtual void SetWindowAttributes(Window window, float windowBrightness)
        {
            try
            {
                WindowManagerLayoutParams layout = window.Attributes;
                layout.ScreenBrightness = windowBrightness;
                // Writing the attributes back is what makes the window apply the new value;
                // changing the object alone does not.
                window.Attributes = layout;
            }
            catch (Settings.SettingNotFoundException exception)
            {
                AppCenter.Current.LogException(new Exception($"Android SetWindowAttributes {exception.Message}"));
            }
        }

        protected virtual void SetBrightness(float windowBrightness)
        {
            var window = GetCurrentWindow();
            SetWindowAttributes(window, windowBrightness);
        }

        protected virtual void ResetBrightness(float windowBrightness)
        {
            var window = GetCurrentWindow();
            SetWindowAttributes(window, windowBrightness);
        }
             
    }
}
