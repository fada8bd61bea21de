using Xamarin.Forms.Xaml;
namespace garbeRex.Patient.Sections.Appointments.Views
{
    public partial class PhysiciansPage : global::Xamarin.Forms.ContentPage
    {
        private sealed class AppointmentHelpers
        {
            internal sealed class Selection
            {
                /// <summary>
                /// Pairs the appointment as given, null included, with true; the flag is never
                /// false here.
                /// </summary>
                private static global::System.ValueTuple<global::garbeRex.Patient.Business.Models.Appointment, bool> MarkSelected(global::garbeRex.Patient.Business.Models.Appointment appointment)
                {
                    return new global::System.ValueTuple<global::garbeRex.Patient.Business.Models.Appointment, bool>(appointment, true);
                }
            }
        }
    }
}
