using garbeRex.Patient.Sections.Appointments.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace garbeRex.Patient.Sections.Appointments.Views
{
    /// <summary>
    /// Lists the upcoming appointments and past video calls under the section banner; the button
    /// at the bottom opens the physician search.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainPage : ContentPage
    {
        private MainPageViewModel _vm;

        public MainPage()
        {
            InitializeComponent();
            // The layout draws its own back button in the top row, so the system bar is hidden.
            NavigationPage.SetHasNavigationBar(this, false);

            BindingContext = _vm = new MainPageViewModel();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Runs on every appearance, so a booking or a finished call shows on return.
            _vm.OnNavigatedTo();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            _vm.OnNavigatedFrom();
        }
    }
}
