using garbeRex.Patient.Logs;
using garbeRex.Patient.Business;
using garbeRex.Patient.Business.Models;
using garbeRex.Patient.Pages.StatusViews;
using garbeRex.Patient.Sections.Appointments.Models;
using garbeRex.Patient.Sections.Appointments.ViewModels;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace garbeRex.Patient.Sections.Appointments.Views
{

	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class PhysiciansPage : ContentPage
	{
		private CancellationTokenSource _cancelSearchTokenSource;


		public PhysiciansPage()
		{
			InitializeComponent();
			NavigationPage.SetBackButtonTitle(this, "");
			// Read only once, when the page is built; a later toggle does not change this page.
			physiciansTimeSide.IsVisible = Global.IsCoronaToggled == false;
		}

		public override bool OnBackButtonPressed()
		{
			using (new PerformanceTracker("PhysiciansPage.OnBackButtonPressed"))
			{
				BindingContext = null;
				NavigationPage.SetBackButtonTitle(this, "");
				RemoveBinding(PhysiciansPageProperty);
				return base.OnBackButtonPressed();
			}
		}

		protected override void OnSizeAllocated(double width, double height)
		{
			// Equal width and height give no orientation to report, so the check is skipped.
			if (height != width)
			{
				CheckVirtualUserInviteButtonOnOrientationChange(height);
			}
			base.OnSizeAllocated(width, height);
		}

		public void CheckVirtualUserInviteButtonOnOrientationChange(double height)
		{
			try
			{
				var isLandscape = height < Width;
				virtualAssistantLandscapeOverlay.IsVisible = isLandscape && MainSideMenu.VirtualAssistantLandscapeOverlayIsVisible;
			}
			catch (Exception exception)
			{
				Log.Error(exception, "Appointments", $"virtualAssistantLandscapeOverlay exception - {exception.Message}");
			}
		}

		protected override void OnAppearing()
		{
		}

		public void RefreshViewAsync()
		{
		}


		void physiciansList_Refreshing(object sender, EventArgs e)
		{
			var viewModel = (PhysiciansPageViewModel)BindingContext;
			viewModel.RefreshPhysiciansCommand.Execute(false);
		}

		async void physiciansList_ItemTapped(object sender, ItemTappedEventArgs e)
		{
			if (e.Item is PhysiciansListItem item)
			{
				// Clearing the selection lets the same physician be tapped again.
				physiciansList.SelectedItem = null;
				await item.NavigatePhysicianAppointment();
			}
		}

		public void RefreshCell(bool isBusy)
		{
			if(BindingContext is PhysiciansPageViewModel model)
            {
				model.IsGetPhysicianData = isBusy;
			}
		}

		async Task GetNextPagePhysicians()
		{
			var model = (PhysiciansPageViewModel)BindingContext;
			model.IsGetPhysicianData = true;
			await model.GetPhysiciansNextPageCommand.ExecuteAsync(physiciansList.Physicians.ItemsSource);
		}

		void physiciansList_ItemAppearing(object sender, ItemVisibilityEventArgs e)
		{
			var model = (PhysiciansPageViewModel)BindingContext;

			// Tolerance makes the next page load a few rows early on longer lists. With 150
			// physicians it is 3, so loading starts when index 146 appears (146 + 3 >= 149); under
			// 30 it is 0, so only the last row triggers it.
			var tolerance = model.Physicians.Count() == 0
				? 0
				: model.Physicians.Count() < 30
					? 0
					: model.Physicians.Count() < 100
						? 2
						: model.Physicians.Count() < 200
							? 3
							: model.Physicians.Count() < 300
								? 4
								: 5;

			if (e.ItemIndex + tolerance >= model.Physicians.Count() - 1)
			{
				// Started without awaiting because this event handler returns void.
				GetNextPagePhysicians()
					.DoNotWait();
			}
		}

		public void InitializePhysicians(NationalIdOrHosNoList value)
		{
			if (BindingContext is PhysiciansPageViewModel viewModel)
			{
				viewModel.InitializePhysicians(value);
			}
		}
	}

}
