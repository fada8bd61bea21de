/*
 * Collects search criteria for booking an appointment and hands them to the physicians list page.
 * Each navigation to the page asks the server for the patient's favourite physicians, sending a
 * location when one can be read; without a login token it offers the login page instead. Tapping
 * speciality groups toggles their selection, and that selection, together with the token and
 * IsBusy, decides whether a search may run. A search needs a device position and passes a
 * PhysicianFilter built from the selected groups, the name, the contract flag and the appointment
 * type. Choosing a favourite opens the same list page with that physician instead of a filter.
 */
using garbeRex.Patient.Business.Models;
using garbeRex.Patient.Business.Repositories;
using garbeRex.Patient.Business.Translations;
using garbeRex.Patient.Models;
using garbeRex.Patient.Sections.Appointments.Models;
using garbeRex.Patient.Sections.Appointments.Views;
using garbeRex.Patient.Services;
using garbeRex.Patient.ViewModels;
using garbeRex.Patient.Views;
using garbeRex.Shared.Commands;
using garbeRex.Shared.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace garbeRex.Patient.Sections.Appointments.ViewModels
{
    public class FilterPageViewModel : ViewModelBase
    {
        private bool _isBusy;
        private bool _casContract;
        /// <summary>
        /// Defaults to true, so unless the user toggles it, a search sends InOffice as false.
        /// </summary>
        private bool _isRemoteAppointment = true;
        private List<GroupedSpecialities> _specialities;
        private string _name;
        private double _rangeInKm;
        private List<Physician> _physicians;

        private TapCommand _changeAppointmentTypeCommand;
        private TapCommand _searchCommand;
        private TapCommand<Physician> _selectFavouritePhysicianCommand;
        private Command<GroupedSpecialities> _selectSpecialityCommand;

        public FilterPageViewModel()
        {
            // Loaded synchronously when the view model is built, so CanSearch can read
            // Specialities before any navigation.
            Specialities = SpecialityRepository.GetGrouped();
        }

        #region Properties

        /// <summary>
        /// The setter raises no PropertyChanged; besides storing the value it only makes the search
        /// command re-run CanSearch. Reading SearchCommand here also creates the command if it does
        /// not exist yet.
        /// </summary>
        public bool IsBusy
        {
            get { return _isBusy; }
            set
            {
                _isBusy = value;
                SearchCommand.ChangeCanExecute();
            }
        }

        public bool CasContract
        {
            get { return _casContract; }
            set
            {
                _casContract = value;
                RaisePropertyChanged(nameof(CasContract));
            }
        }

        public bool IsRemoteAppointment
        {
            get { return _isRemoteAppointment; }
            set
            {
                _isRemoteAppointment = value;
                RaisePropertyChanged(nameof(IsRemoteAppointment));
            }
        }

        public List<GroupedSpecialities> Specialities
        {
            get { return _specialities; }
            set
            {
                _specialities = value;
                RaisePropertyChanged(nameof(Specialities));
            }
        }

        public string Name
        {
            get { return _name; }
            set
            {
                _name = value;
                RaisePropertyChanged(nameof(Name));
            }
        }

        /// <summary>
        /// The range in kilometres. GetGeolocationAsync copies it into both distance fields of the
        /// location sent to the server.
        /// </summary>
        public double RangeInKm
        {
            get { return _rangeInKm; }
            set
            {
                _rangeInKm = value;
                RaisePropertyChanged(nameof(RangeInKm));
            }
        }

        public List<Physician> Physicians
        {
            get { return _physicians; }
            set
            {
                if (value != _physicians)
                {
                    _physicians = value;
                    RaisePropertyChanged(nameof(Physicians));
                }
            }
        }

        #endregion

        public override async Task OnNavigatedToAsync()
        {
            await LoadFavouritesPhysiciansAsync();
        }

        private async Task LoadFavouritesPhysiciansAsync()
        {
            // Without a token the user is offered the login page; DisplayAlert returns true only
            // when the Authentication button is pressed.
            if (App.Token == null)
            {
                var result = await Shell.Current.DisplayAlert(TextResource.UnavailableFunctionality, TextResource.NotLoggedInAppointment, TextResource.Authentication, TextResource.Close);
                if (result)
                {
                    await Shell.Current.Navigation.PushAsync(new LoginPage());
                }
                return;
            }

            if (!await CheckNetworkConnection())
            {
                return;
            }

            // This request differs from a search in two ways: it sets Criteria to Favourite, and
            // it falls back to an empty Geolocation when no position is found, so favourites still
            // load without a location.
            var filter = new PhysicianFilter
            {
                Criteria = FilterCriteria.Favourite
            };
            var geolocation = await GetGeolocationAsync();
            filter.Geolocation = geolocation ?? new Geolocation();

            try
            {
                using (var result = await ApiService.Current.GetPhysiciansForAppointment(filter))
                {
                    // An unsuccessful status leaves Physicians unchanged and shows nothing; only
                    // exceptions are logged.
                    if (result.IsSuccessStatusCode)
                    {
                        var content = await result.Content.ReadAsStringAsync();
                        var physicians = await JsonUtils.DeserializeAsync<List<Physician>>(content);
                        // Highest Priority comes first; for example priorities 1, 5 and 3 are
                        // listed as 5, 3, 1.
                        Physicians = physicians.OrderByDescending(p => p.Priority).ToList();
                    }
                }
            }
            catch (Exception ex)
            {
                AppCenter.Current.LogException(ex);
            }
        }

        public TapCommand ChangeAppointmentTypeCommand => _changeAppointmentTypeCommand ?? (_changeAppointmentTypeCommand = new TapCommand(() => IsRemoteAppointment = !IsRemoteAppointment, 100));

        public TapCommand SearchCommand => _searchCommand ?? (_searchCommand = new TapCommand(async () => await Search(), CanSearch, 1000));

        private bool CanSearch()
        {
            // A search may run only when the user is signed in, at least one speciality group is
            // selected and no search is running.
            if (App.Token == null)
            {
                return false;
            }

            return Specialities.Any(gs => gs.IsSelected) ? !IsBusy : false;
        }

        private async Task Search()
        {
            try
            {
                IsBusy = true;

                var geolocation = await GetGeolocationAsync();
                // A search cannot run without a position. The early return still passes through
                // finally, so IsBusy is cleared and CanSearch can pass again.
                if (geolocation == null) return;

                var filter = new PhysicianFilter();
                filter.Geolocation = geolocation;

                // The ids of every selected group are flattened into one list; for example groups
                // holding ids 4 and 7, and 9, give SpecialitiesIds 4, 7, 9.
                var groupedSpecialities = Specialities.Where(s => s.IsSelected);
                foreach (var speciality in groupedSpecialities)
                {
                    var ids = speciality.Specialities.Select(s => s.Id);
                    filter.SpecialitiesIds.AddRange(ids);
                }

                filter.Name = Name;
                filter.CasContract = CasContract;
                // The filter stores the opposite of the view model's flag.
                filter.InOffice = !IsRemoteAppointment;

                var navigationParameters = new NavigationParameters();
                navigationParameters.Add(NavigationParametersKey.PHYSICIANS_FILTER, filter);

                // IsBusy stays true until the push completes, so CanSearch keeps reporting false
                // until the list page has been pushed.
                await Shell.Current.Navigation.PushAsync(new PhysiciansPage(navigationParameters));
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Returns null whenever no position is available: missing permission, no fix, or any
        /// exception. On an unsupported device it fails silently; disabled location, a permission
        /// error and any other error each show an alert first.
        /// </summary>
        private async Task<Geolocation> GetGeolocationAsync()
        {
            try
            {
                if (!await Shell.IsLocationPermissionGranted(Shell.Current))
                {
                    return null;
                }

                // A cached position is preferred; a new medium-accuracy fix is requested only when
                // none is cached.
                var location = await Xamarin.Essentials.Geolocation.GetLastKnownLocationAsync();
                if (location == null)
                {
                    location = await Xamarin.Essentials.Geolocation.GetLocationAsync(new Xamarin.Essentials.GeolocationRequest(Xamarin.Essentials.GeolocationAccuracy.Medium));
                }

                if (location != null)
                {
                    // The range is sent in both units; for example RangeInKm 2.5 gives
                    // DistanceInKm 2.5 and DistanceMeters 2500.
                    return new Geolocation
                    {
                        DistanceInKm = RangeInKm,
                        DistanceMeters = RangeInKm * 1000,
                        Latitude = location.Latitude,
                        Longitude = location.Longitude
                    };
                }
            }
            catch (Xamarin.Essentials.FeatureNotSupportedException)
            {
            }
            catch (Xamarin.Essentials.FeatureNotEnabledException)
            {
                await Shell.Current.DisplayAlert(TextResource.Warning, TextResource.GeolocationNotEnabled, TextResource.Close);
            }
            catch (Xamarin.Essentials.PermissionException)
            {
                await Shell.Current.DisplayAlert(TextResource.Warning, TextResource.GeolocationPermisionRequired, TextResource.Close);
            }
            catch (Exception)
            {
                await Shell.Current.DisplayAlert(TextResource.Warning, TextResource.GeolocationErrorMessage, TextResource.Close);
            }

            return null;
        }

        public TapCommand<Physician> SelectFavouritePhysicianCommand => _selectFavouritePhysicianCommand ?? (_selectFavouritePhysicianCommand = new TapCommand<Physician>(async physician => await SelectFavouritePhysician(physician)));

        /// <summary>
        /// Opens the list page keyed by FAVOURITE_PHYSICIAN rather than PHYSICIANS_FILTER, so no
        /// speciality, name or location criteria are passed.
        /// </summary>
        private Task SelectFavouritePhysician(Physician physician)
        {
            var navigationParameters = new NavigationParameters();
            navigationParameters.Add(NavigationParametersKey.FAVOURITE_PHYSICIAN, physician);

            return Shell.Current.Navigation.PushAsync(new PhysiciansPage(navigationParameters));
        }

        public Command<GroupedSpecialities> SelectSpecialityCommand => _selectSpecialityCommand ?? (_selectSpecialityCommand = new Command<GroupedSpecialities>(SelectSpeciality));

        private void SelectSpeciality(GroupedSpecialities speciality)
        {
            // Toggles the tapped group and then re-checks CanSearch, because changing IsSelected
            // alone is not tied to the search command in this class.
            speciality.IsSelected = !speciality.IsSelected;
            SearchCommand.ChangeCanExecute();
        }
    }
}
