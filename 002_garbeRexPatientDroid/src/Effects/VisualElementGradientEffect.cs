/*
 * Paints a linear gradient behind a view from a shared-code GradientEffect attached to the same
 * element. On attach it converts the effect's colors to Android ARGB ints, maps its direction to a
 * GradientDrawable orientation, applies the opacity and sets the result as the background of the
 * native control, or of the container when there is no control. It runs once per attach, and the
 * background stays after detach.
 */
using System.Linq;
using Android.Content.Res;
using Android.Graphics.Drawables;
using Android.Views;
using Android.Widget;
using garbeRex.Patient.Droid.Effects;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;


[assembly: ExportEffect(typeof(VisualElementGradientEffect), nameof(VisualElementGradientEffect))]
namespace garbeRex.Patient.Droid.Effects
{
    public class VisualElementGradientEffect : PlatformEffect
    {
        protected override void OnAttached()
        {
            if (Element != null && Element.Effects != null && Element.Effects.Count > 0)
            {
                var effect = (garbeRex.Patient.Effects.GradientEffect)Element.Effects.FirstOrDefault(e => e is garbeRex.Patient.Effects.GradientEffect);
                if (effect != null)
                {
                    // Colors keep their list order, so the first one is the gradient's start
                    // color.
                    var gradientColors = effect.GradientColors.Select(c => c.ToAndroid().ToArgb()).ToArray();
                    // Top-left to bottom-right is used when the direction matches none of the
                    // cases below.
                    var orientation = GradientDrawable.Orientation.TlBr;
                    switch (effect.GradientDirection)
                    {
                        case garbeRex.Patient.Effects.GradientDirection.LeftToRightDiagonal:
                            orientation = GradientDrawable.Orientation.TlBr;
                            break;
                        case garbeRex.Patient.Effects.GradientDirection.RigthToLeftDiagonal:
                            orientation = GradientDrawable.Orientation.TrBl;
                            break;
                        case garbeRex.Patient.Effects.GradientDirection.Horizontal:
                            orientation = GradientDrawable.Orientation.LeftRight;
                            break;
                        case garbeRex.Patient.Effects.GradientDirection.Vertical:
                            orientation = GradientDrawable.Orientation.TopBottom;
                            break;
                    }
                    var gradient = new GradientDrawable(orientation, gradientColors);
                    // Opacity runs from 0 to 1 and is scaled to the 0 to 255 alpha range; e.g. 0.5
                    // gives 127 after truncation.
                    gradient.SetAlpha((int)(255 * effect.Opacity)); // 0 - 255

                    // When the renderer has no separate native control, the gradient goes on the
                    // container instead.
                    if(Control != null)
                        Control.Background = gradient;
                    else
                        Container.Background = gradient;
                }
            }
        }

        protected override void OnDetached()
        {
        }
    }
}
