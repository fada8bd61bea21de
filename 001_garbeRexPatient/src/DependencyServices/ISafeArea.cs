/*
 * Platform helper returning the screen's safe-area insets as a Thickness.
 */
using Xamarin.Forms;

namespace garbeRex.Patient.DependencyServices
{
    public interface ISafeArea
    {
        Thickness Get();
    }
}
