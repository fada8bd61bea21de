using garbeRex.Patient.Business.Translations;
using garbeRex.Patient.Services;
using Xunit;

namespace garbeRex.Patient.Tests.Jobs
{
    public class StartTests
    {
        [Fact]
        public void S1_FirstStartShowsTheHelpTourAndALaterStartGoesHome()
        {
            if (Isolation.Run(this)) return;
            using var phone = Phone.Start();
            phone.Shown<Views.HelpPage>();
            Assert.Equal("ro-RO", AppStore.GetLanguageCode());
            Assert.Equal("ro-RO", TextResource.Culture.Name);
            Assert.Equal("1.8.1", AppStore.GetAppVersion());
            Assert.False(string.IsNullOrEmpty(AppStore.GetAppInstallId()));

            phone.Device.Stop();
            phone.Device.Start();
            phone.Shown<Views.MainPage>();
        }
    }
}
