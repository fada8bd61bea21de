using Xamarin.Forms;

namespace garbeRex.Patient.Controls
{
    /// <summary>
    /// Holds a page's ScrollView; the platform renderer is registered for this type.
    /// </summary>
    public class ScrollViewContainer : Grid
    {
    }
}
