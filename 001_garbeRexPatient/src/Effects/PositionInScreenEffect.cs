using Xamarin.Forms;

namespace garbeRex.Patient.Effects
{
    /// <summary>
    /// On a touch, executes the element's BindablePositionInScreenEffect.Command with a
    /// PositionInScreenParameters.
    /// </summary>
    public class PositionInScreenEffect : RoutingEffect
    {
        public PositionInScreenEffect() : base("garbeRex.Patient.PositionInScreenEffect")
        {
        }
    }
}
