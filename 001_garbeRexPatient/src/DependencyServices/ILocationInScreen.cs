/*
 * Platform helper giving a visual element's rectangle on the screen.
 */
using Xamarin.Forms;

namespace garbeRex.Patient.DependencyServices
{
    public interface ILocationInScreen
    {
        Rectangle GetRectangle(VisualElement element);
    }
}
