using Xamarin.Forms;

namespace garbeRex.Patient.Effects
{
    /// <summary>
    /// Paints the element's background as a gradient of GradientColors; resolved to the platform's
    /// VisualElementGradientEffect.
    /// </summary>
    public class GradientEffect : RoutingEffect
    {
        public GradientEffect() : base("garbeRex.Patient.VisualElementGradientEffect")
        {
        }

        public Color[] GradientColors { get; set; }

        public GradientDirection GradientDirection { get; set; }

        /// <summary>
        /// From 0 to 1; a fully opaque gradient unless set.
        /// </summary>
        public double Opacity { get; set; } = 1;
    }
}
