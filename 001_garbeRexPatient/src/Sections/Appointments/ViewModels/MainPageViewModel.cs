/*
 * Shows the patient's appointments and video calls from local storage and keeps the appointments
 * in step with the server. Each navigation to the page first lists what is stored locally, then
 * runs a server refresh when the last successful one is more than five minutes old. The refresh
 * command runs the same refresh at any time. A refresh uploads locally saved appointments not yet
 * on the server, downloads the full appointment list into storage and reloads the list.
 * LastRefresh is static, so every instance shares the five-minute window.
 */
using garbeRex.Patient.Business.Repositories;
using garbeRex.Patient.Business.Translations;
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
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace garbeRex.Patient.Sections.Appointments.ViewModels
{
    public class MainPageViewModel : ViewModelBase
    {
        /// <summary>
        /// Starts at MinValue, so the first navigation in a process always triggers a refresh. It
        /// is set only after both the upload and the download finish without an exception.
        /// </summary>
        public static DateTime LastRefresh = DateTime.MinValue;

        private List<MainListItem> _items;
        private bool _isRefreshing;

        private Command _refreshCommand;
        private TapCommand _navigateToFilterPageCommand;

        #region Properties

        public List<MainListItem> Items
        {
            get { return _items; }
            set
            {
                _items = value;
                RaisePropertyChanged(nameof(Items));
            }
        }

        public bool IsRefreshing
        {
            get { return _isRefreshing; }
            set
            {
                _isRefreshing = value;
                RaisePropertyChanged(nameof(IsRefreshing));
            }
        }

        #endregion

        public override async void OnNavigatedTo()
        {
            IsRefreshing = true;

            // The local list loads after a half-second pause, with the refresh indicator already
            // showing.
            await Task.Delay(500);
            await LoadListItems();

            // For example, after a refresh at 10:00, a navigation at 10:06 refreshes again, but
            // one at 10:04 does not.
            if (DateTime.Now.Subtract(LastRefresh).TotalMinutes > 5)
            {
                await Refresh();
            }

            // Refresh also clears IsRefreshing in its finally; this line covers the path where no
            // refresh ran.
            IsRefreshing = false;
        }

        private async Task LoadListItems()
        {
            // Appointments and video calls go into one list. Each item carries only one of the
            // two, plus a Date taken from that object's own field, and no sorting happens here.
            var tempListItems = new List<MainListItem>();

            var appointments = await AppointmentsRepository.GetAllAsync(App.Patient.Id);
            foreach (var appointment in appointments)
            {
                tempListItems.Add(new MainListItem()
                {
                    Appointment = appointment,
                    Date = appointment.From
                });
            }

            var videoCalls = await VideoCallRepository.GetAllAsync(App.Patient.Id);
            foreach (var videoCall in videoCalls)
            {
                tempListItems.Add(new MainListItem()
                {
                    VideoCall = videoCall,
                    Date = videoCall.Date
                });
            }

            Items = tempListItems.ToList();
        }

        private async Task RefreshAllAppointments()
        {
            var response = await ApiService.Current.GetAppointments();
            var content = await response.Content.ReadAsStringAsync();
            if (response.IsSuccessStatusCode)
            {
                var serverAppointments = await JsonUtils.DeserializeAsync<List<Business.Models.AppointmentServer>>(content);
                await AppointmentsRepository.SaveAllAsync(serverAppointments, App.Patient.Id);
            }
            else
            {
                // A failed download throws, so Refresh logs it, shows the server error and does
                // not update LastRefresh.
                throw new Exception($"ApiService.Current.GetAppointments: {response.StatusCode},  {content}");
            }
        }

        private async Task RefreshNotUploadedAppointments()
        {
            var appointments = await AppointmentsRepository.GetAllNotUploadedAsync(App.Patient.Id);
            foreach (var appointment in appointments)
            {
                long localId = appointment.Id;
                // Each appointment is posted with Id 0, and its local key is put back only on
                // success, before the server's key and status are written to the local row.
                appointment.Id = 0;
                var result = await ApiService.Current.PostAppointment(appointment);
                if (result.IsSuccessStatusCode)
                {
                    var serverAppointment = await result.ReadAsAsync<Business.Models.Appointment>();
                    appointment.Id = localId;
                    appointment.ServerId = serverAppointment.Id;
                    appointment.Status = serverAppointment.Status;
                    await AppointmentsRepository.UpdateAsync(appointment);
                }
                else if (result.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                {
                    await Shell.Current.DisplayAlert(TextResource.Warning, TextResource.TokenExpiredMessage, TextResource.Close);
                    // An expired token stops the remaining uploads, but Refresh still goes on to
                    // download the full list.
                    return;
                }
                else if (result.StatusCode == System.Net.HttpStatusCode.Conflict)
                {
                    // A conflict deletes only this local row and then moves on to the next
                    // appointment.
                    await AppointmentsRepository.DeleteAsync(localId);
                    await Shell.Current.DisplayAlert(TextResource.Warning, TextResource.AppointmentConflictMessage, TextResource.Close);
                }
                else
                {
                    AppCenter.Current.LogException(new Exception($"{result.StatusCode} {result.ReasonPhrase}") { Source = "Appointments - Upload" });
                    await Shell.Current.DisplayAlert(TextResource.Warning, TextResource.ServerError, TextResource.Close);
                    // Any other status is logged, shown as a server error and stops the remaining
                    // uploads.
                    return;
                }
            }
        }

        public Command RefreshCommand => _refreshCommand ?? (_refreshCommand = new Command(async () => await Refresh()));

        private async Task Refresh()
        {
            try
            {
                IsRefreshing = true;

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

                // Uploads go first, so the downloaded list already includes the appointments just
                // sent.
                await RefreshNotUploadedAppointments();
                await RefreshAllAppointments();

                LastRefresh = DateTime.Now;

                await LoadListItems();
            }
            catch (Exception ex)
            {
                AppCenter.Current.LogException(ex);
                await Shell.Current.DisplayAlert("", TextResource.ServerError, TextResource.Close);
            }
            finally
            {
                IsRefreshing = false;
            }
        }

        public TapCommand NavigateToFilterPageCommand => _navigateToFilterPageCommand ?? (_navigateToFilterPageCommand = new TapCommand(async () => await NavigateToFilterPage(), 1000));

        private Task NavigateToFilterPage()
        {
            return Shell.Current.Navigation.PushAsync(new FilterPage());
        }
    }
}
