using Xamarin.Forms;

namespace garbeRex.Patient.Effects
{
    /// <summary>
    /// Aligns a button's text horizontally as TextAlignment says.
    /// </summary>
    public class ButtonTextAlignmentEffect : RoutingEffect
    {
        public ButtonTextAlignmentEffect() : base("garbeRex.Patient.ButtonTextAlignmentEffect")
        {
        }

        public TextAlignment TextAlignment { get; set; }
    }
}
