/*
 * Hosts the physicians list. The constructor swaps code-built templates into the page resources
 * and the item template selector, then makes a new view model the binding context. On appearing,
 * the page refreshes unless a refresh is running and passes the stored navigation parameters to
 * the view model; on disappearing, it tells the view model that navigation left.
 */
using garbeRex.Patient.Models;
using garbeRex.Patient.Sections.Appointments.Helpers;
using garbeRex.Patient.Sections.Appointments.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace garbeRex.Patient.Sections.Appointments.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PhysiciansPage : ContentPage
    {
        PhysiciansPageViewModel _vm;
        /// <summary>
        /// Stays null when the parameterless constructor is used, and OnAppearing passes it on as
        /// is.
        /// </summary>
        NavigationParameters _parameters;

        public PhysiciansPage()
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);

            // The name, address and free-slot templates and the list's cells are built in code;
            // they replace the XAML ones under the same keys before any row exists.
            Resources["PhysicianNameTemplate"] = CreatePhysicianTemplate();
            Resources["PhysicianAddressTemplate"] = new ControlTemplate(CreateAddressDistanceLabel);
            Resources["AppointmentTemplate"] = new ControlTemplate(CreateAppointmentView);
            // The cast assumes the resource under this key is a PhysicianItemTemplateSelector.
            var templateSelector = (PhysicianItemTemplateSelector)Resources["TemplateSelector"];
            templateSelector.DefaultTemplate = new DataTemplate(CreatePhysicianCell);
            templateSelector.NoAppointmentsTemplate = new DataTemplate(new NoAppointmentsCell { parentValues = new object[] { this } }.LoadDataTemplate);

            BindingContext = _vm = new PhysiciansPageViewModel();
        }
        public PhysiciansPage(NavigationParameters parameters) : this()
        {
            // Runs after the chained constructor, so the templates and view model already exist.
            _parameters = parameters;
        }

        protected override void OnAppearing()
        {
            // Skipped while the view model reports a refresh in progress, so loads don't overlap.
            if (!_vm.IsRefreshing) Refresh();

            base.OnAppearing();
            _vm.OnNavigatedTo(_parameters);
        }
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            _vm.OnNavigatedFrom();
        }

        /// <summary>
        /// One free-slot card, the content of each slot's template in CreatePhysicianCell.
        /// </summary>
        private object CreateAppointmentView()
        {
            // Each call builds a new card with this page as its parent value.
            return new AppointmentTemplate.AppointmentCard { parentValues = new object[] { this } }.LoadDataTemplate();
        }
    }
}
