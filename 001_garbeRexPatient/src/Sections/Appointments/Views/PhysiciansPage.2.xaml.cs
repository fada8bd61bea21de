using garbeRex.Patient.Models;
using garbeRex.Patient.Sections.Appointments.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace garbeRex.Patient.Sections.Appointments.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PhysiciansPage : ContentPage
    {
        /// <summary>
        /// Binding context is not set here; list, header and no-results bindings expect a
        /// PhysiciansPageViewModel.
        /// </summary>
        public PhysiciansPage()
        {
            // Builds the XAML tree, which the compiled XAML attribute precompiles rather than
            // parsing at runtime.
            InitializeComponent();
        }
    }
}
