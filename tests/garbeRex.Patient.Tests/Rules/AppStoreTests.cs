using garbeRex.Patient.Services;
using Xamarin.Forms;
using Xunit;

namespace garbeRex.Patient.Tests.Rules
{
    /// <summary>
    /// The version AppStore keeps across starts: an updated app (an older stored version) rebuilds and shows
    /// the help tour again, but keeps the install id of its first start.
    /// </summary>
    public class AppStoreTests
    {
        [Fact]
        public void AnOlderStoredVersionShowsTheHelpTourAgain()
        {
            if (Isolation.Run(this)) return;
            using var phone = Phone.Start();
            phone.Shown<Views.HelpPage>();
            var installId = AppStore.GetAppInstallId();
            phone.Device.AwaitOnMain(() =>
            {
                Application.Current.Properties["VERSION_KEY"] = "1.7.0";
                return Application.Current.SavePropertiesAsync();
            });

            phone.Device.Stop();
            phone.Device.Start();
            phone.Shown<Views.HelpPage>();
            Assert.Equal("1.8.1", AppStore.GetAppVersion());
            Assert.Equal(installId, AppStore.GetAppInstallId());
        }
    }
}
