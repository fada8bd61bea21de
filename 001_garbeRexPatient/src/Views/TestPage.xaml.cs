/*
 * Code-behind for a page without a navigation bar that builds its own view model as binding
 * context and notifies it each time the page appears.
 */
using garbeRex.Patient.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace garbeRex.Patient.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TestPage : ContentPage
    {
        TestPageViewModel _vm;
		public TestPage()
		{
			InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);

            BindingContext = _vm = new TestPageViewModel();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Runs on every appearance, including returns from other pages, not only after
            // construction.
            _vm.OnNavigatedTo();
        }

	}
}
