/*
 * A Xamarin.Forms page with two stacked panels, specialities and favourite physicians, whose item
 * templates are built in code and whose data comes from a FilterPageViewModel made in the
 * constructor. Appearing and disappearing are passed on to the view model's navigation hooks.
 * Tapping a header raises its panel and cross-fades both panels over 250 ms.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using garbeRex.Patient.Sections.Appointments.ViewModels;
using System.Threading.Tasks;
using System;

namespace garbeRex.Patient.Sections.Appointments.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class FilterPage : ContentPage
	{
		#region Fields
		/// <summary>
		/// Kept as a typed field so the lifecycle overrides need not cast BindingContext.
		/// </summary>
		FilterPageViewModel _vm;
		#endregion

		#region Constructor
		public FilterPage()
		{
			InitializeComponent();

			NavigationPage.SetHasNavigationBar(this, false);

			// The speciality chips and the favourite rows are built in code.
			BindableLayout.SetItemTemplate(lsSpecialities, new DataTemplate(new SpecialityTemplate { root = this }.LoadDataTemplate));
			TabFavourites.ItemTemplate = CreateFavouritePhysicianTemplate();

			BindingContext = _vm = new FilterPageViewModel();
		}
		#endregion

		#region Overrides
		protected async override void OnAppearing()
		{
			base.OnAppearing();

			// Returns to the caller at this await, so the page shows before loading finishes.
			await _vm.OnNavigatedToAsync();
		}

		protected override void OnDisappearing()
		{
			base.OnDisappearing();

			_vm.OnNavigatedFrom();
		}
		#endregion

		#region Methods
		private async void TabFavouritesHeader_Tapped(object sender, EventArgs e)
		{
			// Moving this panel to the top lets it take taps while the other is still fading out.
			TabsGrid.RaiseChild(TabFavourites);

			// Six animations run at once: the chosen header goes to full scale and opacity, the
			// other drops to 0.8 and 0.3.
			await Task.WhenAll(
					TabSpecialitiesHeader.FadeTo(0.3, 250, Easing.Linear),
					TabSpecialitiesHeader.ScaleTo(0.8, 250, Easing.Linear),
					TabSpeciality.FadeTo(0, 250, Easing.Linear),
					TabFavouritesHeader.ScaleTo(1, 250, Easing.Linear),
					TabFavouritesHeader.FadeTo(1, 250, Easing.Linear),
					TabFavourites.FadeTo(1, 250, Easing.Linear)
				);
		}

		/// <summary>
		/// Mirrors the favourites handler with the two panels swapped.
		/// </summary>
		private async void TabSpecialitiesHeader_Tapped(object sender, EventArgs e)
		{
			TabsGrid.RaiseChild(TabSpeciality);

			await Task.WhenAll(
					TabFavouritesHeader.FadeTo(0.3, 250, Easing.Linear),
					TabFavouritesHeader.ScaleTo(0.8, 250, Easing.Linear),
					TabFavourites.FadeTo(0, 250, Easing.Linear),
					TabSpecialitiesHeader.ScaleTo(1, 250, Easing.Linear),
					TabSpecialitiesHeader.FadeTo(1, 250, Easing.Linear),
					TabSpeciality.FadeTo(1, 250, Easing.Linear)
				);
		}
		#endregion
	}
}
