/*
 * Toggles an appointment item's expanded state on tap, stores it on the bound item, and shows or
 * hides the extra views to match.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using garbeRex.Patient.Sections.Appointments.Interfaces;

namespace garbeRex.Patient.Sections.Appointments.ContentViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AppointmentItemView : ContentView
    {
        public AppointmentItemView()
        {
            InitializeComponent();
        }

        private void ExpandFrame_Tapped(object sender, EventArgs e)
        {
            // The binding context must implement IMainListItem, or the cast yields null and this
            // line throws.
            bool isExpanded = !(BindingContext as IMainListItem).IsExpanded;
            (BindingContext as IMainListItem).IsExpanded = isExpanded;

            // Both views take the same flag, so they appear and disappear together.
            ExpandableGrid.SetValue(Grid.IsVisibleProperty, isExpanded);
            SyncBoxView.SetValue(Grid.IsVisibleProperty, isExpanded);
        }
    }
}
