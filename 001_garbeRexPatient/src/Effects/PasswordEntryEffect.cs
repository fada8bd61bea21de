using Xamarin.Forms;

namespace garbeRex.Patient.Effects
{
    /// <summary>
    /// Keeps an Entry's font when it switches in and out of password mode.
    /// </summary>
    public class PasswordEntryEffect : RoutingEffect
    {
        public PasswordEntryEffect() : base("garbeRex.Patient.PasswordEntryEffect")
        {
        }
    }
}
