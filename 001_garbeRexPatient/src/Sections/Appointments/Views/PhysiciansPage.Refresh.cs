/*
 * Empties the physicians list and hides the no-results frame, with the view model's refreshing
 * flag set around the reset.
 */
using garbeRex.Patient.Sections.Appointments.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace garbeRex.Patient.Sections.Appointments.Views
{
    public partial class PhysiciansPage : ContentPage
    {
        void Refresh()
        {
            _vm.IsRefreshing = true;

            // Assign a new list instead of clearing the bound one.
            _vm.ListViewPhysicians = new System.Collections.Generic.List<Models.PhysiciansListItem>();

            _vm.NoResultsFrameVisible = false;

            // Nothing here awaits, so the flag is set and cleared within this one call.
            _vm.IsRefreshing = false;
        }
    }
}
