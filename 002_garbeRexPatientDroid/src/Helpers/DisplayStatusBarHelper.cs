/*
 * Makes an activity's status bar transparent and lets the layout extend under it on Lollipop and
 * later. On Marshmallow and later it also switches the status bar to light mode.
 */
using Android.App;
using Android.Graphics;
using Android.OS;
using Android.Views;

namespace garbeRex.Patient.Droid.Helpers
{
    public static class DisplayStatusBarHelper
    {
        public static void SetVisibility(Activity activity)
        {
            if (Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop)
            {
                // SetStatusBarColor only takes effect with DrawsSystemBarBackgrounds set and
                // TranslucentStatus cleared.
                activity.Window.ClearFlags(WindowManagerFlags.TranslucentStatus);
                activity.Window.AddFlags(WindowManagerFlags.DrawsSystemBarBackgrounds);
                activity.Window.SetStatusBarColor(Color.Transparent);
                activity.Window.DecorView.SystemUiVisibility = (StatusBarVisibility)SystemUiFlags.LayoutStable | (StatusBarVisibility)SystemUiFlags.LayoutFullscreen; // disable translucide
            }

            // This assignment replaces the earlier flags instead of adding to them, so the layout
            // flags are repeated next to LightStatusBar, which turns status bar icons dark.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.M)
            {
                activity.Window.DecorView.SystemUiVisibility = (StatusBarVisibility)SystemUiFlags.LightStatusBar /*CHANGES STATUS BAR TEXTS*/ | (StatusBarVisibility)SystemUiFlags.Visible | (StatusBarVisibility)SystemUiFlags.LayoutStable | (StatusBarVisibility)SystemUiFlags.LayoutFullscreen;
            }
        }
    }
}
