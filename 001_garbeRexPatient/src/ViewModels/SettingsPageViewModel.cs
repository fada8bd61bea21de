/*
 * Edits the app language, the alerts setting and which locally stored patient account is active.
 * OnNavigatedTo loads the saved language and alerts state and lists all local patients, marking
 * the current one. Picking a language applies it at once as a preview, and OnNavigatedFrom
 * restores the language that was in effect on entry or at the last save. SaveSettings switches the
 * stored token and API authorization when another patient was picked and refreshes that patient's
 * data. It then stores both settings and either rebuilds the main page or just closes this one.
 * IsBusy blocks a second save while one runs.
 */
using garbeRex.Patient.Business.Models;
using garbeRex.Patient.Business.Models.Prescription;
using garbeRex.Patient.Business.Repositories;
using garbeRex.Patient.Business.Translations;
using garbeRex.Patient.Models;
using garbeRex.Patient.Services;
using garbeRex.Shared.Commands;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace garbeRex.Patient.ViewModels
{
    public class SettingsPageViewModel : ViewModelBase
    {
        /// <summary>
        /// Language in effect when the page opened or after the last save; used to undo a previewed
        /// language on leave and to detect a change on save.
        /// </summary>
        private string _initialLanguage;
        private string _selectedCultureCode;
        private bool _isBusy;
        private bool _isAllertsOn;
        private SelectablePatient _selectedPatient;
        private List<SelectablePatient> _patients;

        #region Properties

        public string SelectedCultureCode
        {
            get { return _selectedCultureCode; }
            set
            {
                _selectedCultureCode = value;
                RaisePropertyChanged(nameof(SelectedCultureCode));
            }
        }

        public bool IsBusy
        {
            get { return _isBusy; }
            set
            {
                _isBusy = value;
                RaisePropertyChanged(nameof(IsBusy));
                // Re-evaluates CanSave, so the save button is disabled while a save is running.
                SaveSettingsCommand.ChangeCanExecute();
            }
        }

        public bool IsAllertsOn
        {
            get { return _isAllertsOn; }
            set
            {
                // PropertyChanged is raised only when the value actually changes.
                if (_isAllertsOn != value)
                {
                    _isAllertsOn = value;
                    RaisePropertyChanged(nameof(IsAllertsOn));
                }
            }
        }

        /// <summary>
        /// These label properties read TextResource on every get, so raising PropertyChanged for
        /// them after a culture change is enough for the view to show the new language.
        /// </summary>
        public string Romanian => TextResource.Romanian;
        public string English => TextResource.English;
        public string Hungarian => TextResource.Hungarian;
        public string Lithuanian => TextResource.Lithuanian;

        public string Language => TextResource.Language;
        public string PageTitle => TextResource.Settings;
        public string User => TextResource.User;
        public string Allerts => TextResource.Allerts;
        public string Save => TextResource.Save;

        public SelectablePatient SelectedPatient
        {
            get { return _selectedPatient; }
            set
            {
                _selectedPatient = value;
                RaisePropertyChanged(nameof(SelectedPatient));
            }
        }

        public List<SelectablePatient> Patients
        {
            get { return _patients; }
            set
            {
                _patients = value;
                RaisePropertyChanged(nameof(Patients));
            }
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Must name every text property above; any property left out keeps showing its old
        /// language after SetLanguage.
        /// </summary>
        private void RaiseAllPropertyChanged()
        {
            RaisePropertyChanged(nameof(Romanian));
            RaisePropertyChanged(nameof(English));
            RaisePropertyChanged(nameof(Hungarian));
            RaisePropertyChanged(nameof(Lithuanian));
            RaisePropertyChanged(nameof(PageTitle));
            RaisePropertyChanged(nameof(Language));
            RaisePropertyChanged(nameof(User));
            RaisePropertyChanged(nameof(Allerts));
            RaisePropertyChanged(nameof(Save));
        }

        /// <summary>
        /// Starts all five section requests together and waits for them all, then saves each
        /// successful response under the given patient id. A section whose reply is not successful
        /// keeps its local data. Any exception, from a request or a save, is logged and stops the
        /// saves not yet done.
        /// </summary>
        private async Task RefreshAllSectionsAsync(int patientId)
        {
            try
            {
                Task<HttpResponseMessage> getAppTask = ApiService.Current.GetAppointments();
                Task<HttpResponseMessage> getInvTask = ApiService.Current.GetInvestigations();
                Task<HttpResponseMessage> getPreTask = ApiService.Current.GetPrescriptions();
                Task<HttpResponseMessage> getMesTask = ApiService.Current.GetMessages();
                Task<HttpResponseMessage> getDocTask = ApiService.Current.GetDocuments();
                await Task.WhenAll(new Task[] { getAppTask, getInvTask, getPreTask, getMesTask, getDocTask });

                // Result does not block here because WhenAll has already completed every task.
                if (getAppTask.Result.IsSuccessStatusCode)
                    await AppointmentsRepository.SaveAllAsync(await getAppTask.Result.ReadAsAsync<List<AppointmentServer>>(), patientId);
                if (getInvTask.Result.IsSuccessStatusCode)
                    await InvestigationsRepository.SaveAllAsync(await getInvTask.Result.ReadAsAsync<List<InvestigationConsult>>(), patientId);
                if (getPreTask.Result.IsSuccessStatusCode)
                    await PrescriptionsRepository.SaveAllAsync(await getPreTask.Result.ReadAsAsync<List<Prescription>>(), patientId);
                if (getMesTask.Result.IsSuccessStatusCode)
                    await MessagesRepository.SaveAllAsync(await getMesTask.Result.ReadAsAsync<List<Message>>(), patientId);
                if (getDocTask.Result.IsSuccessStatusCode)
                    await DocumentsRepository.SaveAllAsync(await getDocTask.Result.ReadAsAsync<List<Document>>(), patientId);
            }
            catch (Exception ex)
            {
                AppCenter.Current.LogException(ex);
            }
        }

        public override async void OnNavigatedTo()
        {
            // Falls back to ro-RO when no language code is stored.
            SelectedCultureCode = AppStore.GetLanguageCode() ?? "ro-RO";
            _initialLanguage = SelectedCultureCode;
            IsAllertsOn = AppStore.GetAllertsState();

            // Patients
            List<Business.Models.Patient> allPatients = await PatientsRepository.GetAllAsync();
            List<SelectablePatient> selectablePatients = new List<SelectablePatient>();
            foreach (var p in allPatients)
            {
                SelectablePatient sp = new SelectablePatient
                {
                    Patient = p,
                    FullName = p.FirstName + " " + p.LastName
                };
                // The entry whose Id matches App.Patient is marked and becomes SelectedPatient; if
                // none matches, SelectedPatient keeps its previous value.
                if (p.Id == App.Patient.Id)
                {
                    sp.IsSelected = true;
                    SelectedPatient = sp;
                }
                selectablePatients.Add(sp);
            }
            Patients = selectablePatients;
        }

        public override void OnNavigatedFrom()
        {
            // Restores the UI culture to _initialLanguage, discarding a language picked with
            // SetLanguage but not saved; after a save it already holds the new code.
            TextResource.Culture = new CultureInfo(_initialLanguage);
            Thread.CurrentThread.CurrentUICulture = TextResource.Culture;
        }

        #endregion

        #region Commands

        private Command<object> _selectPatientCommand;
        public Command<object> SelectPatientCommand
        {
            get
            {
                return _selectPatientCommand ??
                    (_selectPatientCommand = new Command<object>(SelectPatient));
            }
        }

        /// <summary>
        /// Marks the tapped patient and clears IsSelected on every other entry by comparing patient
        /// ids, so only that entry stays selected.
        /// </summary>
        private void SelectPatient(object parameter)
        {
            SelectedPatient = parameter as SelectablePatient;
            SelectedPatient.IsSelected = true;
            foreach (var sp in Patients)
            {
                if (sp.Patient.Id != SelectedPatient.Patient.Id)
                    sp.IsSelected = false;
            }
        }

        private Command<object> _setLanguageCommand;
        public Command<object> SetLanguageCommand
        {
            get
            {
                return _setLanguageCommand ??
                    (_setLanguageCommand = new Command<object>(SetLanguage));
            }
        }

        private void SetLanguage(object parameter)
        {
            // The parameter's string form must be a culture name CultureInfo accepts, such as the
            // ro-RO default. The choice is only a preview until SaveSettings stores it.
            SelectedCultureCode = parameter.ToString();
            TextResource.Culture = new CultureInfo(SelectedCultureCode);
            Thread.CurrentThread.CurrentUICulture = TextResource.Culture;
            RaiseAllPropertyChanged();
        }

        private TapCommand _saveSettingsCommand;
        public TapCommand SaveSettingsCommand
        {
            get
            {
                return _saveSettingsCommand ??
                    (_saveSettingsCommand = new TapCommand(async () => await SaveSettings(), CanSave, 1000));
            }
        }

        private bool CanSave()
        {
            return !IsBusy;
        }

        private async Task SaveSettings()
        {
            try
            {
                IsBusy = true;

                // Change patient
                if (SelectedPatient != null && SelectedPatient.Patient.Id != App.Patient.Id)
                {
                    // The account is switched only if a token is stored for that user; otherwise
                    // the patient change is skipped but the settings below are still saved.
                    Token token = AppStore.GetTokenForUser(SelectedPatient.Patient.Username);
                    if (token != null)
                    {
                        // Token and user name are stored together, and the API client is given the
                        // new token before the refresh, so the refresh downloads the selected
                        // patient's data.
                        await Task.WhenAll(new Task[]
                        {
                            AppStore.StoreTokenAsync(token),
                            AppStore.StoreUsernameAsync(token.UserName)
                        });
                        ApiService.Current.SetAuthorization(token);
                        await RefreshAllSectionsAsync(SelectedPatient.Patient.Id);
                    }
                }

                await AppStore.StoreAllertsStateAsync(IsAllertsOn);
                await AppStore.StoreLanguageCodeAsync(SelectedCultureCode);

                // App.Patient still holds the previous patient here, so the id comparison still
                // detects a switch. A changed language or patient recreates the whole main page on
                // the main thread; otherwise this page is only popped.
                if (_initialLanguage != SelectedCultureCode
                    || (SelectedPatient != null && SelectedPatient.Patient.Id != App.Patient.Id))
                {
                    // Updated first, so OnNavigatedFrom keeps the newly saved language instead of
                    // reverting it.
                    _initialLanguage = SelectedCultureCode;
                    Xamarin.Essentials.MainThread.BeginInvokeOnMainThread(() =>
                    {
                        Application.Current.MainPage = new NavigationPage(new Views.MainPage());
                    });
                }
                else
                {
                    await Shell.Current.Navigation.PopAsync();
                }
            }
            catch (Exception ex)
            {
                AppCenter.Current.LogException(ex);
            }
            finally
            {
                // Cleared even after an exception, so the save button becomes usable again.
                IsBusy = false;
            }
        }

        private TapCommand _tokenCommand;
        public TapCommand TokenCommand
        {
            get
            {
                return _tokenCommand ??
                    (_tokenCommand = new TapCommand(async () => await ShowToken(), 1000));
            }
        }

        /// <summary>
        /// Shows the stored Firebase token in an alert.
        /// </summary>
        private async Task ShowToken()
        {
            string firebaseToken = AppStore.GetFirebaseToken();
            await Shell.Current.DisplayAlert("", firebaseToken, "OK");
        }

        #endregion
    }
}
