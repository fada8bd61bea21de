/*
 * Code-behind for a reusable Xamarin.Forms content view whose layout comes from XAML compiled at
 * build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace garbeRex.Patient.Sections.Prescriptions.ContentViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PrescriptionDrugItem : ContentView
    {
        public PrescriptionDrugItem()
        {
            // Builds the XAML-declared child elements; they can't be used before this call.
            InitializeComponent();
        }
    }
}
