using Xamarin.Forms;

namespace garbeRex.Patient.Effects
{
    /// <summary>
    /// Removes the native underline of an Entry.
    /// </summary>
    public class BorderlessEntryEffect : RoutingEffect
    {
        public BorderlessEntryEffect() : base("garbeRex.Patient.BorderlessEntryEffect")
        {
        }
    }
}
