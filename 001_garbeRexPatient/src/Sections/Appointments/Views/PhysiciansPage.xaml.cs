using garbeRex.Patient.Sections.Appointments.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace garbeRex.Patient.Sections.Appointments.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PhysiciansPage : ContentPage
    {
        PhysiciansPageViewModel _vm;
        Models.NavigationParameters _parameters;

        public PhysiciansPage()
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
            BindingContext = _vm = new PhysiciansPageViewModel();
        }
        /// <summary>
        /// Chains to this() so the view model exists before parameters are stored.
        /// </summary>
        public PhysiciansPage(Models.NavigationParameters parameters) : this()
        {
            _parameters = parameters;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Runs on every reappearance, not just the first push; parameters are null if the
            // parameterless constructor built the page.
            _vm.OnNavigatedTo(_parameters);
        }
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            _vm.OnNavigatedFrom();
        }
    }
}
