using Xamarin.Forms;

namespace garbeRex.Patient.Controls
{
    /// <summary>
    /// A form layout that the platform renderer lifts above the software keyboard by growing its
    /// bottom margin.
    /// </summary>
    public class LoginStackLayout : StackLayout
    {
    }
}
