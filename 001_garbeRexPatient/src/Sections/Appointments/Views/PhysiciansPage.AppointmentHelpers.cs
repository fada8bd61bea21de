/*
 * Pairs an appointment with a true flag through a static helper nested in the physicians page.
 */
using garbeRex.Patient.Business.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace garbeRex.Patient.Sections.Appointments.Views
{
    public partial class PhysiciansPage : ContentPage
    {
        private sealed class AppointmentHelpers
        {
            internal sealed class Selection
            {
                /// <summary>
                /// Returns the given appointment reference unchanged beside true; a null
                /// appointment simply yields (null, true).
                /// </summary>
                private static (Appointment, bool) MarkSelected(Appointment appointment)
                {
                    return (appointment, true);
                }
            }
        }
    }
}
