/*
 * Hides the border of a picker's native Android field by replacing its background with a
 * transparent color on attach; the change stays after detach.
 */
using Android.Content.Res;
using Android.Views;
using Android.Widget;
using garbeRex.Patient.Droid.Effects;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportEffect(typeof(BorderlessPickerEffect), nameof(BorderlessPickerEffect))]
namespace garbeRex.Patient.Droid.Effects
{
    public class BorderlessPickerEffect : PlatformEffect
    {   
        /// <summary>
        /// Only a PickerEditText control is changed; with any other control the attach changes
        /// nothing.
        /// </summary>
        protected override void OnAttached()
        {
            //// Get the Android EditText
            if (Control is PickerEditText pickerEditText)
            {
                pickerEditText.SetBackgroundColor(Android.Graphics.Color.Transparent);
            }
        }

        protected override void OnDetached()
        {
        }
    }
}
