/*
 * A settings screen without a navigation bar that creates its own view model as binding context
 * and tells it each time the page appears or disappears.
 */
using garbeRex.Patient.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace garbeRex.Patient.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SettingsPage : ContentPage
    {
        #region Attributes

        private SettingsPageViewModel _vm;

        #endregion

        #region Constructors

        public SettingsPage()
        {
            InitializeComponent();
            // Runs after InitializeComponent, when the XAML-declared elements already exist.
            LoadPatientItemTemplate();

            NavigationPage.SetHasNavigationBar(this, false);

            // The view model is kept in _vm so that the lifecycle overrides can reach it directly.
            BindingContext = _vm = new SettingsPageViewModel();
        }

        #endregion

        #region Overhidden Methods

        protected override void OnAppearing()
        {
            base.OnAppearing();

            _vm.OnNavigatedTo();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            _vm.OnNavigatedFrom();
        }

        #endregion
    }
}
