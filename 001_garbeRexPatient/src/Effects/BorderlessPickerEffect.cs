using Xamarin.Forms;

namespace garbeRex.Patient.Effects
{
    /// <summary>
    /// Removes the native underline of a Picker.
    /// </summary>
    public class BorderlessPickerEffect : RoutingEffect
    {
        public BorderlessPickerEffect() : base("garbeRex.Patient.BorderlessPickerEffect")
        {
        }
    }
}
