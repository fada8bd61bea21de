using garbeRex.Patient.Controls;
using garbeRex.Patient.Sections.Prescriptions.ContentViews;
using garbeRex.Patient.Sections.Prescriptions.ViewModels;
using garbeRex.Shared;
using Xamarin.Forms;

namespace garbeRex.Patient.Sections.Prescriptions.Views
{
    public partial class PrescriptionPage : ContentPage
    {
        /// <summary>
        /// One drug row of the list; its bindings resolve against the drug the row shows.
        /// </summary>
        private static ViewCell CreateDrugItem()
        {
            return new ViewCell
            {
                Height = 165d,
                View = new PrescriptionDrugItem()
            };
        }
    }
}
