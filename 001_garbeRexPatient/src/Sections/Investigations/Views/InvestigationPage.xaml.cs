/*
 * Shows an investigation consult page with its navigation bar hidden; the consult constructor
 * creates the view model that is bound to the page, and each appearance of the page is passed on
 * to it.
 */
using garbeRex.Patient.Sections.Investigations.ViewModels;
using garbeRex.Patient.Business.Models;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace garbeRex.Patient.Sections.Investigations.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class InvestigationPage : ContentPage
	{
		/// <summary>
		/// Stays null after the parameterless constructor, which OnAppearing tolerates.
		/// </summary>
		private InvestigationPageViewModel _vm;

		public InvestigationPage()
		{
			InitializeComponent();

			NavigationPage.SetHasNavigationBar(this, false);
		}

		public InvestigationPage(InvestigationConsult investigationConsult)
		{
			InitializeComponent();

			NavigationPage.SetHasNavigationBar(this, false);

			BindingContext = _vm = new InvestigationPageViewModel(investigationConsult);
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();

			// Runs on every appearance, including returning to this page.
			_vm?.OnNavigatedTo();
		}
	}
}
