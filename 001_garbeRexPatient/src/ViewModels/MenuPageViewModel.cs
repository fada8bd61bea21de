/*
 * Backs the menu page with two commands, both created on first access and cached. One opens the
 * phone dialer on a fixed number. The other pushes a new page chosen by the Type passed from the
 * view.
 */
using garbeRex.Patient.Business.Translations;
using garbeRex.Patient.Services;
using garbeRex.Patient.Views;
using garbeRex.Shared.Commands;
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace garbeRex.Patient.ViewModels
{
    public class MenuPageViewModel : ViewModelBase
    {
        #region Commands

        private TapCommand _callCommand;
        public TapCommand CallCommand
        {
            get
            {
                return _callCommand ??
                    (_callCommand = new TapCommand(async () => await Call(), 1000));
            }
        }

        private async Task Call()
        {
            try
            {
                // PhoneDialer throws FeatureNotSupportedException where the device cannot dial;
                // that case is logged and the user is told the feature is unavailable, while any
                // other error is only logged.
                PhoneDialer.Open("+10000000000");
            }
            catch (FeatureNotSupportedException fnsEx)
            {
                AppCenter.Current.LogException(fnsEx);
                await Shell.Current.DisplayAlert(TextResource.Warning,
                                                  TextResource.UnavailableFunctionality,
                                                  TextResource.Close);
            }
            catch (Exception ex)
            {
                AppCenter.Current.LogException(ex);
            }
        }

        private TapCommand<Type> _navigateToPageCommand;
        public TapCommand<Type> NavigateToPageCommand
        {
            get
            {
                return _navigateToPageCommand ??
                    (_navigateToPageCommand = new TapCommand<Type>(async (pageType) => await NavigateToPageAsync(pageType)));
            }
        }

        /// <summary>
        /// Maps the given type to a newly built page and returns the push task directly instead of
        /// awaiting it. HelpPage is the only page given a constructor argument. A type not listed
        /// leaves page null.
        /// </summary>
        private Task NavigateToPageAsync(Type pageType)
        {
            ContentPage page = null;

            if (pageType == typeof(AccountPage))
                page = new AccountPage();
            else if (pageType == typeof(DataPrivacyPage))
                page = new DataPrivacyPage();
            else if (pageType == typeof(FeedbackPage))
                page = new FeedbackPage();
            else if (pageType == typeof(SettingsPage))
                page = new SettingsPage();
            else if (pageType == typeof(PasswordPage))
                page = new PasswordPage();
            else if (pageType == typeof(LoginPage))
                page = new LoginPage();
            else if (pageType == typeof(HelpPage))
                page = new HelpPage(true);

            return Shell.Current.Navigation.PushAsync(page, true);
        }

        #endregion
    }
}
