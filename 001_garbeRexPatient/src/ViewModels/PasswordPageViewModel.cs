/*
 * Lets a logged-in user change their password. Each of the three bound field setters calls
 * ChangeCanExecute, so the send button follows CanSend as the user types. Send posts the old and
 * new password to the API. It ends with a separate alert for each of these cases: not logged in,
 * success, an unauthorized reply, another failed reply, or an exception.
 */
using garbeRex.Patient.Business.Translations;
using garbeRex.Patient.Services;
using garbeRex.Patient.Utils;
using garbeRex.Shared.Commands;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace garbeRex.Patient.ViewModels
{
    public class PasswordPageViewModel : ViewModelBase
    {
        private string _oldPassword;
        private string _newPassword;
        private string _newPasswordConfirmation;

        #region Properties

        public string OldPassword
        {
            get { return _oldPassword; }
            set
            {
                _oldPassword = value;
                RaisePropertyChanged(nameof(OldPassword));
                // Reading SendCommand here also creates the command if it does not exist yet.
                SendCommand.ChangeCanExecute();
            }
        }

        public string NewPassword
        {
            get { return _newPassword; }
            set
            {
                _newPassword = value;
                RaisePropertyChanged(nameof(NewPassword));
                SendCommand.ChangeCanExecute();
            }
        }

        public string NewPasswordConfirmation
        {
            get { return _newPasswordConfirmation; }
            set
            {
                _newPasswordConfirmation = value;
                RaisePropertyChanged(nameof(NewPasswordConfirmation));
                SendCommand.ChangeCanExecute();
            }
        }

        #endregion

        #region Commands

        private TapCommand _sendCommand;
        public TapCommand SendCommand
        {
            get
            {
                return _sendCommand ??
                    (_sendCommand = new TapCommand(async () => await Send(), CanSend, 1000));
            }
        }

        private async Task Send()
        {
            try
            {
                // Without a token nothing is sent; the alert's first button takes the user to the
                // login page instead.
                if (App.Token == null)
                {
                    bool login = await Shell.Current.DisplayAlert(TextResource.UnavailableFunctionality,
                        TextResource.NotLoggedInAccount, TextResource.Authentication, TextResource.Close);
                    if (login)
                        await Shell.Current.Navigation.PushAsync(new Views.LoginPage());
                    return;
                }

                // A false result from CheckNetworkConnection ends Send before any request is made.
                if (!await CheckNetworkConnection())
                    return;

                // The old password goes through PasswordUtils.Hash and the new one is sent as
                // typed. The keys must match what the API expects.
                Dictionary<string, string> formData = new Dictionary<string, string>
                {
                    { "old_password", PasswordUtils.Hash(OldPassword) },
                    { "new_password", NewPassword }
                };

                HttpResponseMessage response = await ApiService.Current.PostPassword(formData);
                if (response.IsSuccessStatusCode)
                {
                    // The page is popped only after the user dismisses the confirmation alert.
                    await Shell.Current.DisplayAlert("", TextResource.PasswordChanged, TextResource.Close);
                    await Shell.Current.Navigation.PopAsync();
                }
                else if (response.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                    await Shell.Current.DisplayAlert(TextResource.Warning,
                        TextResource.TokenExpiredMessage, TextResource.Close);
                else
                {
                    // Other failed statuses are logged with their code and reason phrase and
                    // tagged with a Source so they can be told apart in the logs.
                    AppCenter.Current.LogException(new Exception(response.StatusCode + " " + response.ReasonPhrase)
                        { Source = "Password - Change" });
                    await Shell.Current.DisplayAlert(TextResource.Warning,
                        TextResource.ServerError, TextResource.Close);
                }
            }
            catch (Exception ex)
            {
                AppCenter.Current.LogException(ex);
                await Shell.Current.DisplayAlert(TextResource.Warning,
                    TextResource.ServerError, TextResource.Close);
            }
        }

        /// <summary>
        /// Send is enabled only when the old password is not blank, the new one passes
        /// PasswordUtils.IsValid, and the confirmation equals it exactly, case included.
        /// </summary>
        private bool CanSend()
        {
            return !string.IsNullOrWhiteSpace(OldPassword)
                && PasswordUtils.IsValid(NewPassword)
                && NewPassword == NewPasswordConfirmation;
        }

        #endregion
    }
}
