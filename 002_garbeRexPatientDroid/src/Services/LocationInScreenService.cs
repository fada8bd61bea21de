/*
 * Finds where a Forms element sits on the screen. It takes the element's native Android view,
 * reads its on-screen position in pixels and divides by the display density to get Forms units.
 * The size comes from the element, which is already in those units; for example, x = 300 px at
 * density 2.0 gives 150.
 */
using garbeRex.Patient.DependencyServices;
using Xamarin.Forms.Platform.Android;
using Xamarin.Forms;

using AView = Android.Views.View;
using garbeRex.Patient.Droid.Services;

[assembly: Dependency(typeof(LocationInScreenService))]

namespace garbeRex.Patient.Droid.Services
{
    class LocationInScreenService : ILocationInScreen
    {
        public Rectangle GetRectangle(VisualElement element)
        {
            AView nativeView = Platform.GetRenderer(element).View;

            int[] location = new int[2];
            float density = nativeView.Context.Resources.DisplayMetrics.Density;
            nativeView.GetLocationOnScreen(location);

            return new Rectangle(location[0] / density, location[1] / density, element.Width, element.Height);
        }
    }
}
