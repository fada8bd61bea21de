/*
 * Gives an entry's native Android text field a transparent background when the effect attaches,
 * which hides its underline; detaching leaves that background in place.
 */
using Android.Content.Res;
using Android.Views;
using Android.Widget;
using garbeRex.Patient.Droid.Effects;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportEffect(typeof(BorderlessEntryEffect), nameof(BorderlessEntryEffect))]
namespace garbeRex.Patient.Droid.Effects
{
    public class BorderlessEntryEffect : PlatformEffect
    {
        /// <summary>
        /// Controls other than FormsEditText are left untouched, so attaching this effect to
        /// another view type changes nothing.
        /// </summary>
        protected override void OnAttached()
        {
            //// Get the Android EditText
            if (Control is FormsEditText editText)
            {
                editText.SetBackgroundColor(Android.Graphics.Color.Transparent);
            }
        }

        protected override void OnDetached()
        {
        }
    }
}
