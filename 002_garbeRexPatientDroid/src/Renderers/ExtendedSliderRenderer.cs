/*
 * Renders ExtendedSlider on Android and, after each layout, hands the shared element eight evenly
 * spaced positions along its track. The native SeekBar gets side padding of half the thumb width.
 * OnLayout divides the width between the paddings into nine equal segments and passes the eight
 * inner boundaries to ExtendedSlider.OnLayout.
 */
using garbeRex.Patient.Controls;
using garbeRex.Patient.Droid.Renderers;
using Java.Lang;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Color = Android.Graphics.Color;

[assembly: ExportRenderer(typeof(ExtendedSlider), typeof(ExtendedSliderRenderer))]
namespace garbeRex.Patient.Droid.Renderers
{
    public class ExtendedSliderRenderer : SliderRenderer
    {
        public ExtendedSliderRenderer (Android.Content.Context context):base(context)
        {
        }

        protected override Android.Widget.SeekBar CreateNativeControl()
        {
            //https://stackoverflow.com/questions/21720759/remove-left-and-right-slider-margins
            var view = base.CreateNativeControl();
            // Half the thumb width on each side keeps the thumb inside the view at both ends; e.g.
            // a 40 px thumb gives 20 px of padding.
            var horizontalSliderPadding = view.Thumb.IntrinsicWidth / 2;
            view.SetPadding(horizontalSliderPadding, 0, horizontalSliderPadding, 0);

            return view;
        }

        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            base.OnLayout(changed, l, t, r, b);

            // Dividing by display density gives the positions in device-independent units.
            var currentWidth = base.Control.Width / DeviceDisplay.MainDisplayInfo.Density;
            var currentLeftPadding = base.Control.PaddingLeft / DeviceDisplay.MainDisplayInfo.Density;
            var currentRightPadding = base.Control.PaddingRight / DeviceDisplay.MainDisplayInfo.Density;
            // E.g. a width of 380 with paddings of 10 gives a step of 40 and positions 50, 90 and
            // so on up to 330.
            var stepSize = (currentWidth - currentLeftPadding - currentRightPadding) / 9;
            var stepCollection = new int[8];

            for (int step = 1; step < 9; step++)
            {
                double stepPosition = currentLeftPadding + (step * stepSize);
                // The cast truncates each position toward zero.
                stepCollection[step - 1] = (int)stepPosition;
            }

            ((ExtendedSlider)Element).OnLayout(stepCollection);
        }
    }
}
