/*
 * Code-behind for a Xamarin.Forms content view whose XAML layout is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace garbeRex.Patient.Sections.Investigations.ContentViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InvestigationParametersDetailItemView : ContentView
    {
        public InvestigationParametersDetailItemView()
        {
            // Builds the children declared in XAML; without this call the view shows no content.
            InitializeComponent();
        }
    }
}
