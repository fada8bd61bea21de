/*
 * Shows the investigations screen without a navigation bar, binds it to a view model it creates
 * itself, and forwards each appear and disappear event to that view model's navigation hooks.
 */
using garbeRex.Patient.Sections.Investigations.ViewModels;
using garbeRex.Patient.Sections.Investigations.ContentViews;
using Xamarin.Forms;

namespace garbeRex.Patient.Sections.Investigations.Views
{
	public partial class MainPage : ContentPage
	{
		private MainPageViewModel _vm;

		public MainPage()
		{
			InitializeComponent();
			NavigationPage.SetHasNavigationBar(this, false);
            
			// The bound instance is also kept in _vm so the lifecycle overrides below reach the
			// same view model the bindings use.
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
