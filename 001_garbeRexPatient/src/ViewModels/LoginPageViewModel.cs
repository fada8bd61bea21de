/*
 * Backs the login screen. It holds the entered username, password and optional security code, and
 * any change to these or to the busy and security-grid flags re-checks whether the login command
 * can run. Login posts a password grant with the hashed password and install id. On success it
 * stores the token, finds or creates the local patient record, authorizes the API client, sends
 * push tokens, pulls every data section into local repositories and pops to the root page. On
 * failure, the numeric error description picks a two-factor message and decides whether the code
 * field shows. A call command dials the support number.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using garbeRex.Patient.Business.Models;
using garbeRex.Patient.Business.Repositories;
using garbeRex.Patient.Business.Translations;
using garbeRex.Patient.Configs;
using garbeRex.Patient.Models;
using garbeRex.Patient.Services;
using garbeRex.Patient.Utils;
using Newtonsoft.Json;
using Xamarin.Essentials;
using System.Collections.Generic;
using Xamarin.Forms;
using garbeRex.Shared.Commands;
using SecurityCode2FAType = garbeRex.Patient.Business.Models.LoginHttpError;

namespace garbeRex.Patient.ViewModels
{
    public class LoginPageViewModel : ViewModelBase
    {
        public LoginPageViewModel()
        {
            // Prefills the username that Login stored after the last successful sign-in.
            Username = AppStore.GetUsername();
        }

        private string _username;
        public string Username
        {
            get => _username;
            set
            {
                _username = value;
                RaisePropertyChanged("Username");
                // Each of these setters calls ChangeCanExecute so the bound button re-checks
                // CanLogin; reading LoginCommand here creates the command on first use.
                LoginCommand.ChangeCanExecute();
            }
        }

        private string _password;
        public string Password
        {
            get => _password;
            set
            {
                _password = value;
                RaisePropertyChanged("Password");
                LoginCommand.ChangeCanExecute();
            }
        }

        private bool _isBusy;
        public bool IsBusy
        {
            get => _isBusy;
            set
            {
                _isBusy = value;
                RaisePropertyChanged("IsBusy");
                LoginCommand.ChangeCanExecute();
            }
        }

        private bool _securityGridVisible;
        public bool SecurityGridVisible
        {
            get => _securityGridVisible;
            set
            {
                _securityGridVisible = value;
                RaisePropertyChanged("SecurityGridVisible");
                LoginCommand.ChangeCanExecute();
            }
        }


        private string _securityMessage;
        public string SecurityMessage
        {
            get => _securityMessage;
            set
            {
                _securityMessage = value;
                RaisePropertyChanged("SecurityMessage");
            }
        }


        private string _securityCode;
        public string SecurityCode
        {
            get => _securityCode;
            set
            {
                _securityCode = value;
                RaisePropertyChanged("SecurityCode");
                LoginCommand.ChangeCanExecute();
            }
        }

        private bool _securityCodeVisible;
        public bool SecurityCodeVisible
        {
            get => _securityCodeVisible;
            set
            {
                _securityCodeVisible = value;
                RaisePropertyChanged("SecurityCodeVisible");
            }
        }

        TapCommand _callCommand;
        public TapCommand CallCommand
        {
            get
            {
                return _callCommand ?? (_callCommand = new TapCommand(async () =>
                {
                    await Call();
                }, 1000));
            }
        }
        async Task Call()
        {
            try
            {
                PhoneDialer.Open(AppConfig.MELNETIX_SUPPORT_PHONE_NUMBER);
            }
            catch (FeatureNotSupportedException ex)
            {
                // PhoneDialer throws this when the device cannot place calls; only this case shows
                // the user an alert, while other errors are only logged.
                AppCenter.Current.LogException(ex);

                await Shell.Current.DisplayAlert(TextResource.Warning, TextResource.UnavailableFunctionality, TextResource.Close);
            }
            catch (Exception e)
            {
                AppCenter.Current.LogException(e);
            }
        }


        TapCommand _loginCommand;
        public TapCommand LoginCommand
        {
            get
            {
                return _loginCommand ?? (_loginCommand = new TapCommand(async () =>
                {
                    await Login();
                }, CanLogin, 1000));
            }
        }
        async Task Login()
        {
            try
            {
                // While IsBusy is true, CanLogin returns false, so the command stays disabled
                // until the finally block clears it, including after the early return below.
                IsBusy = true;

                var hasConnection = await CheckNetworkConnection();
                if (!hasConnection) return;

                var content = new Dictionary<string, string>
                {
                    { "grant_type", "password" },
                    { "client_id", "YOUR_CLIENT_ID" },
                    { "username", Username },
                    { "password", PasswordUtils.Hash(Password) },
                    { "client_secret", AppStore.GetAppInstallId() },
                    { "version", AppConfig.APP_VERSION }
                };

                // The code is sent only after the user enters one, which the security grid allows
                // after an earlier failed attempt.
                if (!string.IsNullOrWhiteSpace(SecurityCode))
                {
                    content.Add("security_code", SecurityCode);
                }

                using (var response = await ApiService.Current.Login(content))
                {
                    if (response.IsSuccessStatusCode)
                    {
                        var token = await response.ReadAsAsync<Token>();

                        // The three stores run concurrently and must all finish before the patient
                        // lookup by the returned user name.
                        await Task.WhenAll(
                             AppStore.StoreTokenAsync(token),
                             AppStore.StoreTokenForUserAsync(token),
                             AppStore.StoreUsernameAsync(token.UserName)
                        );
                        var patient = await PatientsRepository.GetAsync(token.UserName);
                        // A missing local record is created from token fields. An existing record
                        // with ServerId 0 only gets its server id filled in, and any other
                        // existing record is kept unchanged.
                        if (patient == null)
                        {
                            patient = new Business.Models.Patient()
                            {
                                FirstName = token.FirstName,
                                LastName = token.LastName,
                                Username = token.UserName,
                                ServerId = token.PatientId
                            };
                            await PatientsRepository.SaveAsync(patient);
                        }
                        else if (patient.ServerId == 0)
                        {
                            patient.ServerId = token.PatientId;
                            await PatientsRepository.UpdateAsync(patient);
                        }

                        // Set before the section refresh, which reads App.Patient.Id as the local
                        // key for every save.
                        App.Token = token;
                        App.Patient = patient;

                        ApiService.Current.SetAuthorization(token);

                        // Push tokens go out after SetAuthorization, and the pop to root waits
                        // until all sections are stored.
                        await BasePushManager.SendTokensToApi();

                        await RefreshAllSectionsAsync();

                        await Shell.Current.Navigation.PopToRootAsync();
                    }
                    else
                    {
                        // Cleared before the awaited dialog or message below; the finally block
                        // clears it again.
                        IsBusy = false;

                        var errorJson = await response.Content.ReadAsStringAsync();
                        var error = JsonConvert.DeserializeObject<HttpError>(errorJson);

                        // A description that is not a number leaves the value at 0, which goes to
                        // whichever case equals 0, or else to the default alert.
                        int.TryParse(error.ErrorDescription, out int securityCode2FAType);

                        // UnregisteredDevice, WrongCode, ReusedCode and FutureError1 show the code
                        // field. ExpiredCode, MultipleWrongCode, MultipleCodeRequests,
                        // BlockedDevice and FutureError2 hide it. Every listed case shows the
                        // grid, so CanLogin then needs a non-blank SecurityCode before another
                        // attempt.
                        switch (securityCode2FAType)
                        {
                            case (int)SecurityCode2FAType.UnregisteredDevice:
                                SecurityMessage = TextResource.LoginErrorMessageUnregisteredDevice;
                                SecurityCodeVisible = true;
                                SecurityGridVisible = true;
                                break;
                            case (int)SecurityCode2FAType.WrongCode:
                                SecurityMessage = TextResource.LoginErrorMessageWrongCode;
                                SecurityCodeVisible = true;
                                SecurityGridVisible = true;
                                break;
                            case (int)SecurityCode2FAType.ReusedCode:
                                SecurityMessage = TextResource.LoginErrorMessageReusedCode;
                                SecurityCodeVisible = true;
                                SecurityGridVisible = true;
                                break;
                            case (int)SecurityCode2FAType.ExpiredCode:
                                SecurityMessage = TextResource.LoginErrorMessageExpiredCode;
                                SecurityCodeVisible = false;
                                SecurityGridVisible = true;
                                break;
                            case (int)SecurityCode2FAType.MultipleWrongCode:
                                SecurityMessage = TextResource.LoginErrorMessageMultipleWrongCode;
                                SecurityCodeVisible = false;
                                SecurityGridVisible = true;
                                break;
                            case (int)SecurityCode2FAType.MultipleCodeRequests:
                                SecurityMessage = TextResource.LoginErrorMessageMultipleCodeRequests;
                                SecurityCodeVisible = false;
                                SecurityGridVisible = true;
                                break;
                            case (int)SecurityCode2FAType.BlockedDevice:
                                SecurityMessage = TextResource.LoginErrorMessageBlockedDevice;
                                SecurityCodeVisible = false;
                                SecurityGridVisible = true;
                                break;
                            case (int)SecurityCode2FAType.FutureError1:
                                SecurityMessage = TextResource.LoginErrorMessageFuture1;
                                SecurityCodeVisible = true;
                                SecurityGridVisible = true;
                                break;
                            case (int)SecurityCode2FAType.FutureError2:
                                SecurityMessage = TextResource.LoginErrorMessageFuture2;
                                SecurityCodeVisible = false;
                                SecurityGridVisible = true;
                                break;
                            default:
                                await Shell.Current.DisplayAlert("", TextResource.AuthenticationFailed, TextResource.Close);
                                break;
                        }

                    }
                }
            }
            catch (Exception ex)
            {
                garbeRex.Patient.Services.AppCenter.Current.LogException(ex);

                await Shell.Current.DisplayAlert(TextResource.Warning, TextResource.ServerError, TextResource.Close);
            }
            finally
            {
                IsBusy = false;
            }
        }

        private bool CanLogin()
        {
            if (IsBusy)
            {
                return false;
            }

            if (!string.IsNullOrWhiteSpace(Username) &&
                !string.IsNullOrWhiteSpace(Password))
            {
                // Example: with username and password filled and the grid hidden, this returns
                // true. After a two-factor error shows the grid, a blank code returns false until
                // one is typed.
                if (!SecurityGridVisible || (SecurityGridVisible && !string.IsNullOrWhiteSpace(SecurityCode)))
                {
                    return true;
                }
            }

            return false;
        }

        private async Task RefreshAllSectionsAsync()
        {
            // Read once; all five repository saves use this local patient id.
            int patientId = App.Patient.Id;

            var getAppTask = ApiService.Current.GetAppointments();
            var getInvTask = ApiService.Current.GetInvestigations();
            var getPreTask = ApiService.Current.GetPrescriptions();
            var getMesTask = ApiService.Current.GetMessages();
            var getDocTask = ApiService.Current.GetDocuments();

            // The five requests run concurrently. If any throws, WhenAll rethrows before any save,
            // and reading Result afterwards does not block because every task has completed.
            await Task.WhenAll(getAppTask, getInvTask, getPreTask, getMesTask, getDocTask);

            //appointments
            using var respApp = getAppTask.Result;
            // A section whose response is not a success status is skipped and its repository is
            // not called. The using declaration keeps each response until the method returns.
            if (respApp.IsSuccessStatusCode)
            {
                var apps = await respApp.ReadAsAsync<List<AppointmentServer>>();
                await AppointmentsRepository.SaveAllAsync(apps, patientId);
            }

            //investigations
            using var respInv = getInvTask.Result;
            if (respInv.IsSuccessStatusCode)
            {
                var invests = await respInv.ReadAsAsync<List<InvestigationConsult>>();
                await InvestigationsRepository.SaveAllAsync(invests, patientId);
            }

            //Prescriptions
            using var respPre = getPreTask.Result;
            if (respPre.IsSuccessStatusCode)
            {
                var prescriptions = await respPre.ReadAsAsync<List<Business.Models.Prescription.Prescription>>();
                await PrescriptionsRepository.SaveAllAsync(prescriptions, patientId);
            }

            //Messages
            using var respMes = getMesTask.Result;
            if (respMes.IsSuccessStatusCode)
            {
                var messages = await respMes.ReadAsAsync<List<Message>>();
                await MessagesRepository.SaveAllAsync(messages, patientId);
            }

            //Documents
            using var respDoc = getDocTask.Result;
            if (respDoc.IsSuccessStatusCode)
            {
                var documents = await respDoc.ReadAsAsync<List<Document>>();
                // The sections are saved one after another in this order, so a store error stops
                // the later sections from being saved.
                await DocumentsRepository.SaveAllAsync(documents, patientId);
            }
        }
    }
}
