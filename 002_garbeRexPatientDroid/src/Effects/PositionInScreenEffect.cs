/*
 * Reports where a touch lands on a view, in density-independent units, to a command bound on the
 * shared element. On attach it hooks the native view's Touch event when a shared
 * PositionInScreenEffect is present. Each accepted touch builds PositionInScreenParameters with
 * the touch point, the view's screen rectangle and the element, then executes the command. Touches
 * are throttled to at most one every two seconds.
 */
using System;
using System.Linq;
using Android.Content.Res;
using Android.Views;
using Android.Widget;
using garbeRex.Patient.Droid.Effects;
using Plugin.CurrentActivity;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using garbeRex.Patient.Effects;
using System.Windows.Input;

[assembly: ExportEffect(typeof(garbeRex.Patient.Droid.Effects.PositionInScreenEffect), nameof(garbeRex.Patient.Droid.Effects.PositionInScreenEffect))]
namespace garbeRex.Patient.Droid.Effects
{
    public class PositionInScreenEffect : PlatformEffect
    {
        /// <summary>
        /// Time of the last handled touch; MinValue lets the first touch through.
        /// </summary>
        private DateTime _lastExecution = DateTime.MinValue;
        /// <summary>
        /// Length of the throttle window in milliseconds.
        /// </summary>
        private double _defaultDelayMilliseconds = 2000;

        protected override void OnAttached()
        {

            //// Get the Android view
            if (Control != null)
            {
                var positionInScreenEffect = (garbeRex.Patient.Effects.PositionInScreenEffect)Element.Effects.FirstOrDefault(e => e is garbeRex.Patient.Effects.PositionInScreenEffect);
                if (positionInScreenEffect != null)
                {
                    // Removing the handler first keeps a repeated attach from subscribing it
                    // twice.
                    Control.Touch -= Control_Touch;
                    Control.Touch += Control_Touch;
                }
            }
        }

        private void Control_Touch(object sender, Android.Views.View.TouchEventArgs e)
        {
            DateTime now = DateTime.Now;
            // E.g. a touch at 10.0 s after one handled at 9.0 s is dropped, while one at 11.5 s is
            // handled and becomes the new reference time.
            if (now - _lastExecution < TimeSpan.FromMilliseconds(_defaultDelayMilliseconds))
            {
                return;
            }
            else
            {
                _lastExecution = now;
            }

            var x = e.Event.RawX;
            var y = e.Event.RawY;
            var density = Control.Context.Resources.DisplayMetrics.Density;
            // Raw coordinates are screen pixels; e.g. RawX 300 at density 2 becomes 150.
            Point touchPoint = new Point(x / density, y / density);

            //Calculate position on screen
            int[] location = new int[2];
            Control.GetLocationOnScreen(location);

            Command command = garbeRex.Patient.Effects.BindablePositionInScreenEffect.GetCommand(Element);

            if (command != null)
            {
                var positionInScreenParameters = new garbeRex.Patient.Models.PositionInScreenParameters();
                positionInScreenParameters.TouchPoint = touchPoint;
                // The position is converted from pixels, but the width and height come from the
                // element and are already in Xamarin.Forms units.
                positionInScreenParameters.TouchRectangle = new Rectangle(
                    location[0] / density, 
                    location[1] / density, 
                    (Element as VisualElement).Width,
                    (Element as VisualElement).Height);
                positionInScreenParameters.Element = Element;

                command.Execute(positionInScreenParameters);
            }
        }

        protected override void OnDetached()
        {
            if (Control != null)
                Control.Touch -= Control_Touch;
        }
    }
}
