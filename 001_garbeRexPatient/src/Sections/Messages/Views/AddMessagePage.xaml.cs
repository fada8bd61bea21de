/*
 * Creates its own view model as binding context, hands it the physician given at construction each
 * time the page appears, and intercepts the back button while the filter view shows.
 */
using garbeRex.Patient.Business.Models;
using garbeRex.Patient.Models;
using garbeRex.Patient.Sections.Messages.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace garbeRex.Patient.Sections.Messages.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddMessagePage : ContentPage
    {
        private Physician _physician;
        private AddMessagePageViewModel _vm;

        public AddMessagePage()
        {
            InitializeComponent();

            NavigationPage.SetHasNavigationBar(this, false);

            BindingContext = _vm = new AddMessagePageViewModel();
        }

        /// <summary>
        /// Chaining to the parameterless constructor ensures the view model exists before the
        /// physician is stored.
        /// </summary>
        public AddMessagePage(Physician physician) : this()
        {
            _physician = physician;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Runs on every appearance, so the view model gets the parameters again each time; the
            // physician is null after the parameterless constructor.
            var navParams = new NavigationParameters
            {
                { "physician", _physician }
            };

            _vm.OnNavigatedTo(navParams);
        }

        protected override bool OnBackButtonPressed()
        {
            if (FilterView.IsVisible)
            {
                _vm.FilterVisible = false;
                // Returning true consumes the back press, so the page stays open.
                return true;
            }

            return false;
        }
    }
}
