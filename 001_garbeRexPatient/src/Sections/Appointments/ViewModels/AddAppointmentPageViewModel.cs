/*
 * Finishes booking one chosen slot with one physician. On first navigation the view model reads
 * the physician and appointment from the parameters, fills in a default phone number and builds
 * the header. The save command stores the booking locally, uploads it, and then writes the
 * server's key and status back onto the local row. The server's answer decides what comes next: on
 * success the search pages leave the navigation stack before the pop, on a conflict the local row
 * is deleted and the page closes, and other failures only show an alert. IsBusy is the state
 * CanSave reads.
 */
using garbeRex.Patient.Business.Models;
using garbeRex.Patient.Business.Repositories;
using garbeRex.Patient.Business.Translations;
using garbeRex.Patient.Models;
using garbeRex.Patient.Sections.Appointments.Views;
using garbeRex.Patient.Services;
using garbeRex.Patient.ViewModels;
using garbeRex.Shared.Commands;
using Polly;
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace garbeRex.Patient.Sections.Appointments.ViewModels
{
    public class AddAppointmentPageViewModel : ViewModelBase
    {
        /// <summary>
        /// Set by the first OnNavigatedTo, so later calls return at once and keep the edited
        /// appointment instead of reading the parameters again.
        /// </summary>
        private bool _isInitialized;
        private string _header;
        private string _buttonText;
        private bool _isBusy;
        private Appointment _selectedAppointment;
        private Physician _selectedPhysician;

        private TapCommand _saveCommand;

        public string Header
        {
            get { return _header; }
            set
            {
                _header = value;
                RaisePropertyChanged(nameof(Header));
            }
        }

        public string ButtonText
        {
            get { return _buttonText; }
            set
            {
                _buttonText = value;
                RaisePropertyChanged(nameof(ButtonText));
            }
        }

        public bool IsBusy
        {
            get { return _isBusy; }
            set
            {
                _isBusy = value;
                RaisePropertyChanged(nameof(IsBusy));
            }
        }

        public Appointment SelectedAppointment
        {
            get { return _selectedAppointment; }
            set
            {
                if (value != _selectedAppointment)
                {
                    _selectedAppointment = value;
                    RaisePropertyChanged(nameof(SelectedAppointment));
                }
            }
        }

        public Physician SelectedPhysician
        {
            get { return _selectedPhysician; }
            set
            {
                if (value != _selectedPhysician)
                {
                    _selectedPhysician = value;
                    RaisePropertyChanged(nameof(SelectedPhysician));
                }
            }
        }

        public override void OnNavigatedTo(NavigationParameters parameters)
        {
            if (_isInitialized)
            {
                return;
            }
            _isInitialized = true;

            // Both parameters are required: the casts take whatever the caller stored under these
            // keys, and the phone default and UpdateHeader read members of both objects straight
            // away.
            SelectedPhysician = (Physician)parameters[NavigationParametersKey.PHYSICIAN];
            SelectedAppointment = (Appointment)parameters[NavigationParametersKey.APPOINTMENT];

            // A blank or whitespace-only phone number is replaced by the signed-in patient's own
            // number.
            if (string.IsNullOrWhiteSpace(SelectedAppointment.PhoneNo))
            {
                SelectedAppointment.PhoneNo = App.Patient.PhoneNumber;
            }

            // The command is created only after both selected objects are set, because Save reads
            // them. CanSave reports false while IsBusy is set.
            SaveCommand = new TapCommand(async () => await Save(), CanSave, 1000);

            ButtonText = TextResource.Add;
            UpdateHeader();
        }

        private void UpdateHeader()
        {
            // The date argument uses only From, as day.month.four-digit year. The third argument
            // joins both times; for example From 09:05 and To 09:35 give 09:05-09:35.
            Header = string.Format(TextResource.AddAppointmentHeader,
                                    SelectedPhysician.FullName,
                                    SelectedAppointment.From.ToString("dd.MM.yyyy"),
                                    $"{SelectedAppointment.From.ToString("HH:mm")}-{SelectedAppointment.To.ToString("HH:mm")}");
        }

        public TapCommand SaveCommand
        {
            get { return _saveCommand; }
            set
            {
                _saveCommand = value;
                RaisePropertyChanged(nameof(SaveCommand));
            }
        }

        private bool CanSave()
        {
            return !IsBusy;
        }

        /// <summary>
        /// Every path ends in the outer finally, which clears IsBusy. Any exception from the local
        /// save, the upload or the navigation is only logged to AppCenter.
        /// </summary>
        private async Task Save()
        {
            try
            {
                IsBusy = true;

                // The local save comes first so the booking survives a failed or offline upload
                // and can be sent later by the main page refresh; a retry keeps the stored row.
                if (_selectedAppointment.Id == 0 && !await AppointmentsRepository.SaveAsync(_selectedAppointment, _selectedPhysician, App.Patient.Id))
                {
                    // Id 0 means the booking was never stored locally. If that first save fails,
                    // nothing is uploaded and the user gets an alert.
                    await Shell.Current.DisplayAlert(TextResource.Error, TextResource.SaveErrorMessage, TextResource.Close);
                    return;
                }

                // When there is no connection, the booking stays in local storage with no
                // ServerId.
                if (!await CheckNetworkConnection())
                {
                    return;
                }

                // The upload is sent with Id 0 so the server creates a new record; the local key
                // is restored afterwards, whatever the result, and the server's key goes into
                // ServerId.
                long localId = _selectedAppointment.Id;
                _selectedAppointment.Id = 0;

                HttpResponseMessage result;
                try
                {
                    result = await ApiService.Current.PostAppointment(_selectedAppointment);
                }
                finally
                {
                    _selectedAppointment.Id = localId;
                }
                // ServerId and Status come from the server's copy, while Id keeps the local key
                // restored above, so UpdateAsync writes to the same local row.
                if (result.IsSuccessStatusCode)
                {
                    var serverAppointment = await result.ReadAsAsync<Appointment>();
                    _selectedAppointment.ServerId = serverAppointment.Id;
                    _selectedAppointment.Status = serverAppointment.Status;
                    await AppointmentsRepository.UpdateAsync(_selectedAppointment);

                    // Index 3 is removed before index 2 because removing the lower page first
                    // would shift the physicians page down to index 2. Each page is removed only
                    // when the expected type sits at that index, so the pop then goes back past
                    // both search pages.
                    var physiciansPage = Shell.Current.Navigation.NavigationStack[3];
                    if (physiciansPage.GetType() == typeof(PhysiciansPage))
                    {
                        Shell.Current.Navigation.RemovePage(physiciansPage);
                    }
                    var filterPage = Shell.Current.Navigation.NavigationStack[2];
                    if (filterPage.GetType() == typeof(FilterPage))
                    {
                        Shell.Current.Navigation.RemovePage(filterPage);
                    }
                    await Shell.Current.Navigation.PopAsync();
                }
                else if (result.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                {
                    // The local row is kept, still without a ServerId, and the user stays on this
                    // page.
                    await Shell.Current.DisplayAlert(TextResource.Warning, TextResource.TokenExpiredMessage, TextResource.Close);
                }
                else if (result.StatusCode == System.Net.HttpStatusCode.Conflict)
                {
                    // A conflict means the slot is treated as taken. The locally saved booking is
                    // deleted by its local key and the page closes; the other failures leave the
                    // user here.
                    await AppointmentsRepository.DeleteAsync(localId);
                    await Shell.Current.DisplayAlert(TextResource.Warning, TextResource.AppointmentConflictMessage, TextResource.Close);
                    await Shell.Current.Navigation.PopAsync();
                }
                else
                {
                    // Any other status keeps the local row, alerts the user and logs the status
                    // code and reason phrase under a fixed Source.
                    await Shell.Current.DisplayAlert(TextResource.Warning, TextResource.ServerError, TextResource.Close);
                    AppCenter.Current.LogException(new Exception($"{result.StatusCode} {result.ReasonPhrase}") { Source = "Appointments - Upload" });
                }
            }
            catch (Exception ex)
            {
                AppCenter.Current.LogException(ex);
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
