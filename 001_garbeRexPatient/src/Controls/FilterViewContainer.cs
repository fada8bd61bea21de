using Xamarin.Forms;

namespace garbeRex.Patient.Controls
{
    /// <summary>
    /// Holds the framed list of a filter overlay; the platform renderer is registered for this
    /// type.
    /// </summary>
    public class FilterViewContainer : Grid
    {
    }
}
