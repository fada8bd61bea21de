using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using garbeRex.Patient.Shared.Constants;
using garbeRex.Patient.Sections.Appointments.ViewModels;
using garbeRex.Patient.Sections.Appointments.Helpers;
using garbeRex.Patient.Sections.Appointments.Controls;
using garbeRex.Patient.Business.Models;
using garbeRex.Patient.Resources.Languages;

namespace garbeRex.Patient.Sections.Appointments.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]

    public partial class FilterPage : ContentPage
    {
        public FilterPage()
        {
            Title = AppResources.Tab_Appointments;
            // The view model is set before InitializeComponent so XAML bindings resolve against it
            // immediately.
            BindingContext = new FilterPageViewModel(Navigation);
            InitializeComponent();

        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            ((FilterPageViewModel)BindingContext).EventExtendedSearch += SelectedFilterInExtendedSearch;
            ((FilterPageViewModel)BindingContext).LoadSpecialityTabs();
        }

        /// <summary>
        /// Unsubscribing here pairs with the subscription in OnAppearing, so each appearance adds
        /// one handler, not duplicates.
        /// </summary>
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            ((FilterPageViewModel)BindingContext).EventExtendedSearch -= SelectedFilterInExtendedSearch;
        }

        public async void SelectedFilterInExtendedSearch(List<Physician> searchList)
        {
            TabsGrid.IsVisible = false;
            ((FilterPageViewModel)BindingContext).Physicians = searchList;
            // The two-second pause keeps the returned doctors on screen before the page is popped.
            await Task.Delay(2000);
            await Navigation.PopAsync();
        }
    }
}
