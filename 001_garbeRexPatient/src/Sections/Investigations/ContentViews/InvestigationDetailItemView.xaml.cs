/*
 * Code-behind for a Xamarin.Forms view whose layout is defined in XAML.
 */
using Xamarin.Forms;

namespace garbeRex.Patient.Sections.Investigations.ContentViews
{
    public partial class InvestigationDetailItemView : ContentView
    {
        public InvestigationDetailItemView()
        {
            // Loads the XAML-declared children; without this call the view renders empty.
            InitializeComponent();
        }
    }
}
