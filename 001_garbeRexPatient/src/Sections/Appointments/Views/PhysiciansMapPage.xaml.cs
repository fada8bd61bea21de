/*
 * Shows physicians on a full-screen map: the list feeds a view model bound as the page context,
 * and when it reports its map locations are built, the map centers on the one Place pin. The
 * handler is removed once the page leaves its parent.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using garbeRex.Patient.Business.Models;
using System.Collections.Generic;
using garbeRex.Patient.Sections.Appointments.ViewModels;
using System;
using System.Linq;
using garbeRex.Patient.Sections.Appointments.Models;

namespace garbeRex.Patient.Sections.Appointments.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PhysiciansMapPage : ContentPage
    {
        private PhysiciansMapPageViewModel _vm;

        public PhysiciansMapPage()
        {
            InitializeComponent();
            Xamarin.Forms.NavigationPage.SetHasNavigationBar(this, false);
        }

        public PhysiciansMapPage(List<Physician> physicians) : this()
        {
            BindingContext = _vm = new PhysiciansMapPageViewModel(physicians);
            _vm.OnMapLocationsCreated += CenterMapOnUserLocation;
        }

        private void CenterMapOnUserLocation(object sender, EventArgs e)
        {
            // The map move is marshalled to the main thread because the event may be raised
            // elsewhere.
            Device.BeginInvokeOnMainThread(() => {
                // Single throws unless exactly one location is a Place pin; the region spans 3 km
                // around it.
                var mapSpan = Xamarin.Forms.Maps.MapSpan.FromCenterAndRadius(_vm.Locations.Single(l => l.LocationType == Xamarin.Forms.Maps.PinType.Place).Position, Xamarin.Forms.Maps.Distance.FromKilometers(3));
                map.MoveToRegion(mapSpan);
            });
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            _vm.OnNavigatedTo();
        }

        protected override void OnParentSet()
        {
            base.OnParentSet();
            UnsubscribeOnPageDestroyed();
        }

        private void UnsubscribeOnPageDestroyed()
        {
            // A null Parent means the page was removed, so the handler is detached then.
            if (Parent == null)
            {
                _vm.OnMapLocationsCreated -= CenterMapOnUserLocation;
            }
        }
    }
}
