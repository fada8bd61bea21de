using Xamarin.Forms.Maps;

namespace garbeRex.Patient.Sections.Appointments.Controls
{
    /// <summary>
    /// The physicians map; pins come from ItemsSource through ItemTemplate, as on a plain Map.
    /// </summary>
    public class ExtendedMap : Map
    {
    }
}
