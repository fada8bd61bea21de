/*
 * Gives page padding that clears the Android status bar. The status bar height is read from the
 * system dimension and converted from pixels to Forms units to become the top inset. The left and
 * right insets are 20 and the bottom is 0.
 */
using garbeRex.Patient.DependencyServices;
using garbeRex.Patient.Droid.Services;
using Plugin.CurrentActivity;
using Xamarin.Forms;

[assembly: Dependency(typeof(SafeAreaService))]
namespace garbeRex.Patient.Droid.Services
{
    public class SafeAreaService : ISafeArea
    {
        public Thickness Get()
        {
            int resourceId = CrossCurrentActivity.Current.Activity.Resources.GetIdentifier("status_bar_height", "dimen", "android");
            if (resourceId > 0)
            {
                // For example, 63 px at density 2.625 gives 24, and the cast drops any fraction.
                int result = (int)(CrossCurrentActivity.Current.Activity.Resources.GetDimensionPixelSize(resourceId) / CrossCurrentActivity.Current.Activity.Resources.DisplayMetrics.Density);
                return new Thickness(20, result, 20, 0);
            }
            else
            {
                // There is no such system resource (id 0), so a fixed top inset of 20 is used.
                return new Thickness(20, 20, 20, 0);
            }
        }
    }
}
