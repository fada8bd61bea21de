/*
 * Aligns a native Android button's text from the shared-code ButtonTextAlignmentEffect attached to
 * the same element. On attach it finds that effect in the element's effect list, reads its
 * TextAlignment and maps it to gravity flags once; later changes to the alignment are not applied.
 */
using System.Linq;
using Android.Content.Res;
using garbeRex.Patient.Droid.Effects;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportEffect(typeof(ButtonTextAlignmentEffect), nameof(ButtonTextAlignmentEffect))]
namespace garbeRex.Patient.Droid.Effects
{
    public class ButtonTextAlignmentEffect : PlatformEffect
    {
        protected override void OnAttached()
        {
            if (Control is Android.Widget.Button button)
            {
                // The platform and shared effects share a class name, so the full namespace picks
                // the shared one that carries the alignment value.
                var effect =
                    (garbeRex.Patient.Effects.ButtonTextAlignmentEffect)Element.Effects.FirstOrDefault(
                        e => e is garbeRex.Patient.Effects.ButtonTextAlignmentEffect);
                if (effect != null)
                {
                    // Start and End also center the text vertically; any other alignment value
                    // leaves the button's gravity as it was.
                    if (effect.TextAlignment == TextAlignment.Start)
                        button.Gravity = Android.Views.GravityFlags.Start | Android.Views.GravityFlags.CenterVertical;
                    else if (effect.TextAlignment == TextAlignment.Center)
                        button.Gravity = Android.Views.GravityFlags.Center;
                    else if (effect.TextAlignment == TextAlignment.End)
                        button.Gravity = Android.Views.GravityFlags.End | Android.Views.GravityFlags.CenterVertical;
                }
            }
        }

        protected override void OnDetached()
        {
        }
    }
}
