/*
 * Loads physicians for appointment booking and turns each one into a list row holding its three
 * earliest free slots. The physicians come either from one favourite passed in the navigation
 * parameters or from the server for a filter. OnNavigatedTo drives each load, brackets it with
 * IsRefreshing and toggles the no-results frame. The raw list in _physicians feeds the map page.
 * The rows in ListViewPhysicians feed the list, and a tapped slot is traced back through them to
 * its physician. Commands are created on first read and then reused.
 */
using garbeRex.Patient.Business.Models;
using garbeRex.Patient.Business.Translations;
using garbeRex.Patient.Models;
using garbeRex.Patient.Sections.Appointments.Models;
using garbeRex.Patient.Sections.Appointments.Views;
using garbeRex.Patient.Services;
using garbeRex.Patient.ViewModels;
using garbeRex.Shared.Commands;
using garbeRex.Shared.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace garbeRex.Patient.Sections.Appointments.ViewModels
{
    /// <summary>
    /// View model for the search results: the physicians matching the filter, or one favourite
    /// physician, each with up to three free slots to book.
    /// </summary>
    public class PhysiciansPageViewModel : ViewModelBase
    {
        private bool _isRefreshing;
        private bool _noResultsFrameVisible;
        /// <summary>
        /// Unwrapped result of the last load. It stays null until OnNavigatedTo has finished its
        /// first load.
        /// </summary>
        private List<Physician> _physicians;
        private List<PhysiciansListItem> _listViewPhysicians;

        private TapCommand _navigateToMapCommand;
        private TapCommand<Appointment> _navigateToAddAppointmentPageCommand;
        private TapCommand<Physician> _callCommand;

        #region Properties

        public bool IsRefreshing
        {
            get { return _isRefreshing; }
            // The setters raise PropertyChanged on every assignment, even when the value is
            // unchanged.
            set
            {
                _isRefreshing = value;
                RaisePropertyChanged(nameof(IsRefreshing));
            }
        }

        public bool NoResultsFrameVisible
        {
            get { return _noResultsFrameVisible; }
            set
            {
                _noResultsFrameVisible = value;
                RaisePropertyChanged(nameof(NoResultsFrameVisible));
            }
        }

        public List<PhysiciansListItem> ListViewPhysicians
        {
            get { return _listViewPhysicians; }
            set
            {
                _listViewPhysicians = value;
                RaisePropertyChanged(nameof(ListViewPhysicians));
            }
        }

        #endregion

        /// <summary>
        /// The page calls this on every appearance, so returning from the map or the booking page
        /// loads the physicians again.
        /// </summary>
        public override async void OnNavigatedTo(NavigationParameters parameters)
        {
            // The page cannot await this async void method, so IsRefreshing is the only signal
            // that a load is running or has ended.
            IsRefreshing = true;

            // A favourite physician is shown as passed; otherwise the filter goes to the server.
            if (parameters.ContainsKey(NavigationParametersKey.FAVOURITE_PHYSICIAN))
            {
                // No request is made here, so the favourite's row shows only the Appointments that
                // the passed object already carries.
                _physicians = new List<Physician> { (Physician)parameters[NavigationParametersKey.FAVOURITE_PHYSICIAN] };
            }
            else
            {
                _physicians = await LoadPhysiciansAsync((PhysicianFilter)parameters[NavigationParametersKey.PHYSICIANS_FILTER]);
            }

            // The whole row list is replaced rather than edited in place, so one change
            // notification refreshes the view.
            ListViewPhysicians = _physicians.Select(CreateListItem).ToList();
            // Zero physicians shows the no-results frame, whether the result came back empty, the
            // device was offline or the request failed.
            NoResultsFrameVisible = ListViewPhysicians.Count == 0;

            IsRefreshing = false;
        }

        /// <summary>
        /// Returns an empty list when offline or when the request fails; each failure shows its
        /// alert.
        /// </summary>
        private async Task<List<Physician>> LoadPhysiciansAsync(PhysicianFilter filter)
        {
            // When there is no connection, the method returns before any request is made, and no
            // alert is raised in this method.
            if (!await CheckNetworkConnection())
            {
                return new List<Physician>();
            }

            try
            {
                // The using block disposes the response on every branch, including the alert
                // branches that fall through to the empty list.
                using (var result = await ApiService.Current.GetPhysiciansForAppointment(filter))
                {
                    if (result.IsSuccessStatusCode)
                    {
                        var content = await result.Content.ReadAsStringAsync();
                        return await JsonUtils.DeserializeAsync<List<Physician>>(content);
                    }
                    else if (result.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                    {
                        // A 401 response shows the token-expired alert without logging, then falls
                        // through to the empty list below.
                        await Shell.Current.DisplayAlert(TextResource.Warning, TextResource.TokenExpiredMessage, TextResource.Close);
                    }
                    else
                    {
                        // Any other failing status is logged with its code and reason phrase,
                        // tagged by Source so the entry can be told apart from other screens.
                        AppCenter.Current.LogException(new Exception($"{result.StatusCode} {result.ReasonPhrase}") { Source = "Appointments - Physicians" });
                        await Shell.Current.DisplayAlert(TextResource.Warning, TextResource.ServerError, TextResource.Close);
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions from the request, from reading the body or from deserializing are
                // logged in full before the generic server alert is shown.
                AppCenter.Current.LogException(ex);
                await Shell.Current.DisplayAlert(TextResource.Warning, TextResource.ServerError, TextResource.Close);
            }

            return new List<Physician>();
        }

        /// <summary>
        /// The earliest three free slots go to the row's cards; a physician without slots gets
        /// none and is shown with its phone number instead.
        /// </summary>
        private PhysiciansListItem CreateListItem(Physician physician)
        {
            // A null slot list counts as empty. For example, slots at 10:00, 09:00, 11:00 and
            // 08:30 sort to 08:30, 09:00, 10:00, 11:00; the first three fill the cards and 11:00
            // is not shown.
            var freeSlots = (physician.Appointments ?? new List<Appointment>()).OrderBy(a => a.From).ToList();

            // ElementAtOrDefault gives null past the end, so a physician with one slot has
            // Appointment2 and Appointment3 null.
            return new PhysiciansListItem
            {
                Physician = physician,
                Appointment1 = freeSlots.ElementAtOrDefault(0),
                Appointment2 = freeSlots.ElementAtOrDefault(1),
                Appointment3 = freeSlots.ElementAtOrDefault(2)
            };
        }

        public TapCommand NavigateToMapCommand => _navigateToMapCommand ?? (_navigateToMapCommand = new TapCommand(async () => await NavigateToMap(), 1000));

        private Task NavigateToMap()
        {
            // The map receives the physician list from the last load, not the rows built from it.
            return Shell.Current.Navigation.PushAsync(new PhysiciansMapPage(_physicians));
        }

        public TapCommand<Appointment> NavigateToAddAppointmentPageCommand => _navigateToAddAppointmentPageCommand ?? (_navigateToAddAppointmentPageCommand = new TapCommand<Appointment>(async appointment => await NavigateToAddAppointmentPage(appointment)));

        /// <summary>
        /// The tapped slot is booked with the physician of its row; the slot is tied to that
        /// physician so the stored booking finds it again.
        /// </summary>
        private Task NavigateToAddAppointmentPage(Appointment appointment)
        {
            // First throws InvalidOperationException when no row holds the slot, so the tapped
            // appointment must belong to one of the current rows' cards.
            var physician = ListViewPhysicians.First(item => item.Appointment1 == appointment || item.Appointment2 == appointment || item.Appointment3 == appointment).Physician;
            appointment.PhysicianId = physician.Id;

            var navigationParameters = new NavigationParameters();
            navigationParameters.Add(NavigationParametersKey.PHYSICIAN, physician);
            navigationParameters.Add(NavigationParametersKey.APPOINTMENT, appointment);

            return Shell.Current.Navigation.PushAsync(new AddAppointmentPage(navigationParameters));
        }

        public TapCommand<Physician> CallCommand => _callCommand ?? (_callCommand = new TapCommand<Physician>(async physician => await Call(physician)));

        private async Task Call(Physician physician)
        {
            try
            {
                // A device without a dialer raises FeatureNotSupportedException, which is logged
                // and shown as an alert. Any other exception is only logged, and the user sees no
                // message.
                PhoneDialer.Open(physician.PhoneNo);
            }
            catch (FeatureNotSupportedException e)
            {
                AppCenter.Current.LogException(e);
                await Shell.Current.DisplayAlert(TextResource.Warning, TextResource.UnavailableFunctionality, TextResource.Close);
            }
            catch (Exception e)
            {
                AppCenter.Current.LogException(e);
            }
        }
    }
}
