/*
 * Raises the login layout when the bottom system window inset would cover it, and restores its
 * margin otherwise. The margin captured when the element is set is the base for every adjustment,
 * so adjustments never build on each other.
 */
using Android.Content;
using Android.Views;
using garbeRex.Patient.Controls;
using garbeRex.Patient.Droid.Renderers;
using Plugin.CurrentActivity;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(LoginStackLayout), typeof(LoginStackLayoutRenderer))]
namespace garbeRex.Patient.Droid.Renderers
{
    public class LoginStackLayoutRenderer : ViewRenderer
    {
        private Thickness _margin;

        public LoginStackLayoutRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.View> e)
        {
            base.OnElementChanged(e);
            // Captured only on element change, so a margin set elsewhere later is not taken as the
            // base.
            _margin = (Element as LoginStackLayout).Margin;
        }

        public override WindowInsets OnApplyWindowInsets(WindowInsets insets)
        {
            // The inset is compared in raw pixels; 100 or less restores the original margin.
            if (insets.SystemWindowInsetBottom > 100)
            {
                var loginStackLayout = Element as LoginStackLayout;
                var parentHeight = (loginStackLayout.Parent as VisualElement).Height;
                // Space between the layout's bottom edge and its parent's bottom edge, in
                // Xamarin.Forms units.
                double bottomYOffset = parentHeight - (loginStackLayout.Y + loginStackLayout.Height);

                var bottomHeight = (insets.SystemWindowInsetBottom / CrossCurrentActivity.Current.Activity.Resources.DisplayMetrics.Density);
                if (bottomHeight > bottomYOffset)
                {
                    // E.g. a 600 px inset at density 2 is 300 units; with 120 units of space
                    // below, the bottom margin grows by 180 plus 100.
                    loginStackLayout.Margin = new Thickness(_margin.Left, _margin.Top, _margin.Right, _margin.Bottom + (bottomHeight - bottomYOffset) + 100);
                }
            }
            else
            {
                (Element as LoginStackLayout).Margin = _margin;
            }
            return base.OnApplyWindowInsets(insets);
        }
    }
}
