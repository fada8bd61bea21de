/*
 * Shows the add-appointment screen without a navigation bar, binds it to a view model created per
 * page, and calls that view model's navigation hooks each time the page appears or disappears.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using garbeRex.Patient.Models;
using garbeRex.Patient.Sections.Appointments.ViewModels;

namespace garbeRex.Patient.Sections.Appointments.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddAppointmentPage : ContentPage
    {
        NavigationParameters _parameters;
        AddAppointmentPageViewModel _vm;

        public AddAppointmentPage()
        {
            InitializeComponent();

            NavigationPage.SetHasNavigationBar(this, false);

            BindingContext = _vm = new AddAppointmentPageViewModel();
        }

        /// <summary>
        /// Chains to the parameterless constructor first, so the view model exists before the
        /// parameters are stored.
        /// </summary>
        public AddAppointmentPage(NavigationParameters parameters):this()
        {
            _parameters = parameters;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Gets the stored parameters on every appearance, not only the first; they are null if
            // the parameterless constructor was used.
            _vm.OnNavigatedTo(_parameters);
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            _vm.OnNavigatedFrom();
        }
    }
}
