/*
 * Shows a Xamarin.Forms page with no navigation bar and passes its appear and disappear events to
 * the view model it binds to.
 */
using garbeRex.Patient.ViewModels;
using Xamarin.Forms;

namespace garbeRex.Patient.Views
{
    public partial class MainPage : ContentPage
    {
        private MainPageViewModel _vm = null;
        public MainPage()
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
            // The same instance goes into _vm, so the lifecycle overrides call into the object the
            // bindings use.
            BindingContext = _vm = new MainPageViewModel();

        }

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
    }
}
