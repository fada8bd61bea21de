using System.Threading.Tasks;
using garbeRex.Patient.Business.Models;
using garbeRex.Patient.Business.Translations;
using garbeRex.Patient.Services;
using Xamarin.Forms;
using Xunit;

namespace garbeRex.Patient.Tests.Rules
{
    /// <summary>
    /// What AppStore keeps across starts: the current token apart from each user's token (switching
    /// patient), the chosen language, the alerts switch, the install id written once, and the version
    /// that makes an updated app rebuild and show the help tour again.
    /// </summary>
    public class AppStoreTests
    {
        [Fact]
        public async Task StoredValues_SurviveARestartAndAnOlderVersionShowsTheHelpTourAgain()
        {
            if (Isolation.Run(this)) return;
            using var phone = Phone.Start();
            phone.Shown<Views.HelpPage>();
            await AppStore.StoreTokenForUserAsync(new Token { AccessToken = "A1", UserName = "ana" });
            await AppStore.StoreTokenForUserAsync(new Token { AccessToken = "I1", UserName = "ion" });
            await AppStore.StoreTokenAsync(new Token { AccessToken = "I1", UserName = "ion" });
            await AppStore.StoreTokenForUserAsync(new Token { AccessToken = "A2", UserName = "ana" });
            await AppStore.StoreLanguageCodeAsync("hu-HU");
            Assert.True(AppStore.GetAllertsState());
            await AppStore.StoreAllertsStateAsync(false);
            var installId = AppStore.GetAppInstallId();
            await AppStore.StoreAppInstallIdAsync("another");
            phone.Device.AwaitOnMain(() =>
            {
                Application.Current.Properties["VERSION_KEY"] = "1.7.0";
                return Application.Current.SavePropertiesAsync();
            });

            phone.Device.Stop();
            phone.Device.Start();
            phone.Shown<Views.HelpPage>();

            Assert.Equal("A2", AppStore.GetTokenForUser("ana").AccessToken);
            Assert.Equal("I1", AppStore.GetTokenForUser("ion").AccessToken);
            Assert.Equal("I1", AppStore.GetToken().AccessToken);
            Assert.Null(AppStore.GetTokenForUser("dan"));
            Assert.Null(AppStore.GetTokenForUser(null));
            Assert.Equal("hu-HU", TextResource.Culture.Name);
            Assert.False(AppStore.GetAllertsState());
            Assert.Equal(installId, AppStore.GetAppInstallId());
            Assert.Equal("1.8.1", AppStore.GetAppVersion());
        }
    }
}
