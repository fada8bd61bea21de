/*
 * Shows a loading screen without a navigation bar, binds a LoadingPageViewModel, and passes the
 * page's appear and disappear events to the view model's navigation hooks.
 */
using garbeRex.Patient.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace garbeRex.Patient.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class LoadingPage : ContentPage
	{
		public LoadingPage()
		{
			InitializeComponent();
			NavigationPage.SetHasNavigationBar(this, false);
			// OnAppearing and OnDisappearing read the view model back from BindingContext, so it
			// must stay set.
			BindingContext = new LoadingPageViewModel();
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();
			(BindingContext as ViewModelBase).OnNavigatedTo();

		}

		protected override void OnDisappearing()
		{
			base.OnDisappearing();
			(BindingContext as ViewModelBase).OnNavigatedFrom();
		}
	}
}
