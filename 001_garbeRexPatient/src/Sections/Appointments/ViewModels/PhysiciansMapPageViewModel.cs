/*
 * Turns the physicians handed to the page into map pins, and adds a pin for the device's own
 * position when one can be read. On navigation it builds the pin list and assigns it to Locations.
 * It raises OnMapLocationsCreated only when the user's pin is present. The user's pin is the only
 * one created with PinType.Place, which is how IsCreatedUserMapLocation finds it.
 */
using garbeRex.Patient.Business.Models;
using garbeRex.Patient.Business.Translations;
using garbeRex.Patient.Sections.Appointments.Models;
using garbeRex.Patient.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Maps;

namespace garbeRex.Patient.Sections.Appointments.ViewModels
{
    public class PhysiciansMapPageViewModel : ViewModelBase
    {
        private List<Physician> _physicians;
        List<MapLocation> _locations;

        public event EventHandler OnMapLocationsCreated;

        public PhysiciansMapPageViewModel(List<Physician> physicians)
        {
            // The list may be null; then only the user's pin can appear.
            _physicians = physicians;
        }

        public List<MapLocation> Locations
        {
            get { return _locations; }
            set
            {
                _locations = value;
                RaisePropertyChanged(nameof(Locations));
            }
        }

        public override async void OnNavigatedTo()
        {
            await CreateLocationsAsync();

            // The event fires only after Locations is set, and only when the device position was
            // found.
            if (IsCreatedUserMapLocation)
            {
                OnMapLocationsCreated(this, null);
            }
        }

        private async Task CreateLocationsAsync()
        {
            var tempMapLocations = new List<MapLocation>();
            var location = await GetLocationAsync();
            if (location != null)
            {
                // Added before any physician pin, so it comes first in Locations.
                var myLocation = new MapLocation()
                {
                    Position = new Position(location.Latitude, location.Longitude),
                    Address = " ",
                    Description = TextResource.MyLocation,
                    LocationType = PinType.Place
                };

                tempMapLocations.Add(myLocation);
            }

            if (_physicians != null)
            {
                foreach (var physician in _physicians)
                {
                    // Each physician becomes a SearchResult pin at its stored coordinates,
                    // labelled with the full name and address.
                    var mapLocation = new MapLocation()
                    {
                        Position = new Position(physician.Latitude, physician.Longitude),
                        Address = physician.Address,
                        Description = physician.FullName,
                        LocationType = PinType.SearchResult
                    };

                    tempMapLocations.Add(mapLocation);
                }
            }

            Locations = tempMapLocations;
        }

        /// <summary>
        /// Uses a cached position when there is one, otherwise asks for a new fix with default
        /// settings. Every failure returns null. Disabled location, permission errors and other
        /// errors show an alert first, but an unsupported feature does not.
        /// </summary>
        private async Task<Xamarin.Essentials.Location> GetLocationAsync()
        {
            try
            {
                var location = await Xamarin.Essentials.Geolocation.GetLastKnownLocationAsync();
                if (location == null)
                {
                    location = await Xamarin.Essentials.Geolocation.GetLocationAsync();
                }

                return location;
            }
            catch (FeatureNotSupportedException)
            {
            }
            catch (FeatureNotEnabledException)
            {
                await Shell.Current.DisplayAlert(TextResource.Warning, TextResource.GeolocationNotEnabled, TextResource.Close);
            }
            catch (PermissionException)
            {
                await Shell.Current.DisplayAlert(TextResource.Warning, TextResource.GeolocationPermisionRequired, TextResource.Close);
            }
            catch (Exception)
            {
                await Shell.Current.DisplayAlert(TextResource.Warning, TextResource.GeolocationErrorMessage, TextResource.Close);
            }

            return null;
        }

        private bool IsCreatedUserMapLocation => Locations.Any(l => l.LocationType == PinType.Place);
    }
}
