/*
 * Drives the prescription list page. It shows the prescriptions stored locally for the current
 * patient and refreshes them from the server through ApiService, either when RefreshCommand runs
 * or when the last successful refresh is more than five minutes old. A refresh saves the
 * downloaded list to PrescriptionsRepository and then reloads Prescriptions from it, so the page
 * shows repository data. IsRefreshing is set around both the load and the refresh to drive the
 * busy state. Tapping a prescription pushes its detail page.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using garbeRex.Patient.Business.Models.Prescription;
using garbeRex.Patient.Business.Repositories;
using garbeRex.Patient.Business.Translations;
using garbeRex.Patient.Sections.Prescriptions.Views;
using garbeRex.Patient.Services;
using garbeRex.Patient.ViewModels;
using garbeRex.Patient.Views;
using garbeRex.Shared.Commands;
using garbeRex.Shared.Utils;
using Xamarin.Forms;
using PrescriptionModel = garbeRex.Patient.Business.Models.Prescription.Prescription;

namespace garbeRex.Patient.Sections.Prescriptions.ViewModels
{
    public class MainPageViewModel : ViewModelBase
    {
        #region Fields

        /// <summary>
        /// Static, so all instances share it and it survives leaving the page. Starting at MinValue
        /// makes the first navigation always refresh.
        /// </summary>
        public static DateTime LastRefresh = DateTime.MinValue;

        private bool _isRefreshing;
        private List<PrescriptionModel> _prescriptions;

        private TapCommand<PrescriptionModel> _navigateToPrescriptionCommand;
        private Command _refreshCommand;

        #endregion

        #region Properties

        public bool IsRefreshing
        {
            get => _isRefreshing;
            set
            {
                _isRefreshing = value;
                RaisePropertyChanged();
            }
        }
        public List<PrescriptionModel> Prescriptions
        {
            get => _prescriptions;
            set
            {
                _prescriptions = value;
                RaisePropertyChanged();
            }
        }

        #endregion

        #region Page Events

        /// <summary>
        /// Loads cached data first, then refreshes only if the five-minute throttle has run out.
        /// For example, with the last refresh at 10:00, navigating at 10:04 skips it and navigating
        /// at 10:06 runs it. Because the method is async void, the caller cannot observe its
        /// exceptions.
        /// </summary>
        public override async void OnNavigatedTo()
        {
            IsRefreshing = true;
            await Task.Delay(500);
            Prescriptions = await PrescriptionsRepository.GetAllAsync(App.Patient.Id);
            if ((DateTime.Now - LastRefresh).TotalMinutes > 5)
            {
                await Refresh();
            }
            // Refresh already clears the flag in its finally block, so this line covers the path
            // where no refresh ran.
            IsRefreshing = false;
        }

        #endregion

        #region Commands

        public TapCommand<PrescriptionModel> NavigateToPrescriptionCommand => _navigateToPrescriptionCommand ??= new TapCommand<PrescriptionModel>(async prescription => await NavigateToPrescriptionPage(prescription));
        private Task NavigateToPrescriptionPage(PrescriptionModel prescription) => Shell.Current.Navigation.PushAsync(new PrescriptionPage(prescription));

        public Command RefreshCommand => _refreshCommand ??= new Command(async () => await Refresh());
        /// <summary>
        /// Stops early when there is no token, offering the login page, or when there is no
        /// network. LastRefresh moves only after a successful download, so any failure lets the
        /// next navigation try again.
        /// </summary>
        private async Task Refresh()
        {
            try
            {
                IsRefreshing = true;
                if (App.Token == null)
                {
                    if (await Shell.Current.DisplayAlert(TextResource.UnavailableFunctionality, TextResource.NotLoggedInPrescription, TextResource.Authentication, TextResource.Close))
                    {
                        await Shell.Current.Navigation.PushAsync(new LoginPage());
                    }
                    return;
                }

                if (!await CheckNetworkConnection())
                    return;

                HttpResponseMessage response = await ApiService.Current.GetPrescriptions();
                if (response.IsSuccessStatusCode)
                {
                    string json = await response.Content.ReadAsStringAsync();
                    List<PrescriptionModel> prescriptions = await JsonUtils.DeserializeAsync<List<PrescriptionModel>>(json);
                    await PrescriptionsRepository.SaveAllAsync(prescriptions, App.Patient.Id);

                    // Reads back from the repository instead of using the downloaded list, so the
                    // page shows what was stored for this patient.
                    Prescriptions = await PrescriptionsRepository.GetAllAsync(App.Patient.Id);

                    LastRefresh = DateTime.Now;
                }
                else if (response.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                {
                    await Shell.Current.DisplayAlert(string.Empty, TextResource.TokenExpiredMessage, TextResource.Close);
                }
                else
                {
                    AppCenter.Current.LogException(new Exception($"{response.StatusCode} {response.ReasonPhrase}") { Source = "Prescriptions - Refresh" });
                    await Shell.Current.DisplayAlert(string.Empty, TextResource.ServerError, TextResource.Close);
                }
            }
            catch (Exception exception)
            {
                AppCenter.Current.LogException(exception);
                await Shell.Current.DisplayAlert(string.Empty, TextResource.ServerError, TextResource.Close);
            }
            finally
            {
                IsRefreshing = false;
            }
        }

        #endregion
    }
}
