/*
 * Backs the investigations list page: it shows the investigations stored on the device for the
 * current patient, and fetches fresh ones from the server on demand or when the last successful
 * fetch is over five minutes old. Fetched data is saved through the repository and then read back,
 * so the page shows the stored copy. IsRefreshing drives the busy indicator and is cleared in
 * finally blocks.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using garbeRex.Patient.Business.Models;
using garbeRex.Patient.Business.Repositories;
using garbeRex.Patient.Business.Translations;
using garbeRex.Patient.Sections.Investigations.Views;
using garbeRex.Patient.Services;
using garbeRex.Patient.ViewModels;
using garbeRex.Patient.Views;
using garbeRex.Shared.Commands;
using garbeRex.Shared.Utils;
using Xamarin.Forms;

namespace garbeRex.Patient.Sections.Investigations.ViewModels
{
    public class MainPageViewModel : ViewModelBase
    {
        #region Fields

        private bool _isRefreshing;

        private List<InvestigationConsult> _investigations;

        private TapCommand<InvestigationConsult> _navigateToInvestigationCommand;

        private Command _refreshCommand;

        #endregion

        /// <summary>
        /// Shared by all instances, so the five-minute window survives leaving and reopening the
        /// page; starting at MinValue makes the first visit fetch.
        /// </summary>
        private static DateTime LastRefresh = DateTime.MinValue;

        #region Public properties

        public bool IsRefreshing
        {
            get
            {
                return _isRefreshing;
            }

            set
            {
                _isRefreshing = value;

                RaisePropertyChanged("IsRefreshing");
            }
        }

        /// <summary>
        /// Replace the list as a whole rather than editing it in place, since only the setter
        /// notifies the view.
        /// </summary>
        public List<InvestigationConsult> Investigations
        {
            get
            {
                return _investigations;
            }

            set
            {
                _investigations = value;

                RaisePropertyChanged("Investigations");
            }
        }

        #endregion

        /// <summary>
        /// Shows the stored list first, then fetches only when due; because this is async void,
        /// errors must be caught here, where they are logged.
        /// </summary>
        public override async void OnNavigatedTo()
        {
            try
            {
                IsRefreshing = true;
                await Task.Delay(500);
                Investigations = await InvestigationsRepository.GetAllAsync(App.Patient.Id);

                // Example: if the last fetch was at minute 0, a visit at minute 4 gives 4 and no
                // fetch, while a visit at minute 6 gives 6 > 5, so Refresh runs.
                if (DateTime.Now.Subtract(LastRefresh).TotalMinutes > 5)
                {
                    await Refresh();
                }
            }
            catch (Exception e)
            {
                AppCenter.Current.LogException(e);
            }
            finally
            {
                // Refresh clears the flag in its own finally; this one covers the paths where
                // Refresh is not reached.
                IsRefreshing = false;
            }
        }

        #region Commands

        public TapCommand<InvestigationConsult> NavigateToInvestigationCommand
        {
            get
            {
                // Created once and cached, so bindings keep the same command instance.
                return _navigateToInvestigationCommand ??
                    (_navigateToInvestigationCommand = new TapCommand<InvestigationConsult>(async (ic) => {
                        await NavigateToInvestigationPage(ic);
                    }));
            }
        }

        private Task NavigateToInvestigationPage(InvestigationConsult investigationConsult)
        {
            return Shell.Current.Navigation.PushAsync(new InvestigationPage(investigationConsult));
        }

        public Command RefreshCommand
        {
            get
            {
                return _refreshCommand ??
                    (_refreshCommand = new Command(async () => {
                        await Refresh();
                    }));
            }
        }

        private async Task Refresh()
        {
            try
            {
                IsRefreshing = true;

                // Without a token the fetch is skipped, and the user may choose to open the login
                // page; the finally block still clears IsRefreshing.
                if (App.Token == null)
                {
                    var confirmation = await Shell.Current.DisplayAlert(TextResource.UnavailableFunctionality, TextResource.NotLoggedInInvestigation, TextResource.Authentication, TextResource.Close);

                    if (confirmation)
                    {
                        await Shell.Current.Navigation.PushAsync(new LoginPage());
                    }

                    return;
                }

                if (!await CheckNetworkConnection())
                {
                    return;
                }

                var response = await ApiService.Current.GetInvestigations();
                if (response.IsSuccessStatusCode)
                {
                    // The response is deserialized and stored first, then the list is read again
                    // from the repository for this patient.
                    await InvestigationsRepository.SaveAllAsync(await JsonUtils.DeserializeAsync<List<InvestigationConsult>>(await response.Content.ReadAsStringAsync()), App.Patient.Id);

                    // Set only after a successful save, so a failed fetch leaves the next visit
                    // free to try again.
                    LastRefresh = DateTime.Now;

                    Investigations = await InvestigationsRepository.GetAllAsync(App.Patient.Id);
                }
                else if (response.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                {
                    // An expired token only shows a message and is not logged.
                    await Shell.Current.DisplayAlert("", TextResource.TokenExpiredMessage, TextResource.Close);
                }
                else
                {
                    // Other status codes are logged with their code and reason phrase before the
                    // generic server error is shown.
                    AppCenter.Current.LogException(new Exception(response.StatusCode.ToString() + " " + response.ReasonPhrase) { Source = "Investigations - Refresh" });
                    await Shell.Current.DisplayAlert("", TextResource.ServerError, TextResource.Close);
                }
            }
            catch (Exception e)
            {
                AppCenter.Current.LogException(e);
                await Shell.Current.DisplayAlert("", TextResource.ServerError, TextResource.Close);
            }
            finally
            {
                IsRefreshing = false;
            }
        }

        #endregion
    }
}
