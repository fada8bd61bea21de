using garbeRex.Patient.Sections.Prescriptions.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace garbeRex.Patient.Sections.Prescriptions.Views
{
	/// <summary>
	/// Lists the stored prescriptions under the section banner; a row opens its prescription.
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
			// Runs on every appearance, including returns from a prescription.
			_vm.OnNavigatedTo();
		}

		protected override void OnDisappearing()
		{
			base.OnDisappearing();
			_vm.OnNavigatedFrom();
		}
	}
}
