/*
 * Drives the app through its start-up journeys on a simulated phone. First launch shows the help
 * tour and sets the language, install id and an empty patient store. The tour steps slide by slide
 * into home, whose tiles and feed are checked against repository counts, and the menu's tap
 * targets each open their page. Each test starts a `Phone` that is disposed when the test ends, in
 * the state it needs. It then acts mostly by executing binding-context commands and waiting until
 * the expected page type is shown.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using garbeRex.Patient.Business.Repositories;
using garbeRex.Patient.Business.Translations;
using garbeRex.Patient.ContentViews;
using garbeRex.Patient.Models;
using garbeRex.Patient.Services;
using Xamarin.Forms;
using Xunit;

namespace garbeRex.Patient.Tests.Jobs
{
    public class StartTests
    {
        [Fact]
        public void S1_FirstStartShowsTheHelpTourAndALaterStartGoesHome()
        {
            // The body runs only when `Isolation.Run` returns false; a true result ends the test
            // here.
            if (Isolation.Run(this)) return;
            using var phone = Phone.Start();
            phone.Shown<Views.HelpPage>();
            Assert.Equal("ro-RO", AppStore.GetLanguageCode());
            Assert.Equal("ro-RO", TextResource.Culture.Name);
            Assert.Equal("1.8.1", AppStore.GetAppVersion());
            Assert.False(string.IsNullOrEmpty(AppStore.GetAppInstallId()));
            // No patient has been stored before anyone logs in, so the count is zero.
            Assert.Equal(0, PatientsRepository.CountAsync().Result);

            // The restart reuses the same `phone.Device`. Seeing `MainPage` instead of the tour
            // afterwards proves that the first-start choice is remembered across a stop and start.
            phone.Device.Stop();
            phone.Device.Start();
            phone.Shown<Views.MainPage>();
        }

        [Fact]
        public void S2_HelpTourHasFiveSlidesItsLastOpensHomeAndFromTheMenuItGoesBack()
        {
            if (Isolation.Run(this)) return;
            using var phone = Phone.Start();
            phone.Shown<Views.HelpPage>();
            var carousel = phone.All<CarouselView>().Single();
            // `ItemsSource` is read on the main thread through `RunOnMain` and cast to `IList` to
            // count the slides.
            Assert.Equal(5, phone.Device.RunOnMain(() => ((IList)carousel.ItemsSource).Count));
            // Positions are zero-based, so four commands move the carousel from 0 to 4, checked
            // after each step. A fifth command on the last slide leaves the tour for home.
            for (int slide = 1; slide < 5; slide++)
            {
                phone.Execute("GoToNextSlideCommand");
                Assert.Equal(slide, phone.Device.RunOnMain(() => carousel.Position));
            }
            phone.Execute("GoToNextSlideCommand");
            phone.Shown<Views.MainPage>();

            phone.Execute("NavigateToMenuPageCommand");
            phone.Shown<Views.MenuPage>();
            // Reached from the menu, the tour shows a visible back button, and that button returns
            // to the menu rather than going home.
            phone.Execute("NavigateToPageCommand", typeof(Views.HelpPage));
            phone.Shown<Views.HelpPage>();
            var back = phone.All<Button>().Single(button => button.AutomationId == "HelpPageNavigateBackButtonAutomationId");
            Assert.True(phone.Device.RunOnMain(() => back.IsVisible));
            phone.Execute(back.Command);
            phone.Shown<Views.MenuPage>();
        }

        [Fact]
        public void S3_HomeShowsTheNameTheCountersAndTheFeedAndItsTilesOpenTheSections()
        {
            if (Isolation.Run(this)) return;
            using var phone = Phone.StartAtHome();
            // The `?.` makes the condition simply false while `FeedItems` is still null. Waiting
            // for a login card last in the feed shows that the logged-out home has finished
            // loading.
            phone.Until(() => ((List<FeedItem>)Phone.Get(phone.Page.BindingContext, "FeedItems"))?.Last().Section == Section.Login, "the login card");
            phone.LogIn(Phone.User, Phone.Password);
            phone.Shown<Views.MainPage>();
            // The login card no longer being last signals that the patient's own feed has replaced
            // it.
            phone.Until(() => ((List<FeedItem>)Phone.Get(phone.Page.BindingContext, "FeedItems")).Last().Section != Section.Login, "the feed of the patient");
            int patientId = App.Patient.Id;
            // Each tile's count is the number its label must show. The appointments tile adds
            // video calls to appointments, and the documents tile adds messages to documents.
            var counts = new Dictionary<Type, int>
            {
                [typeof(PrescriptionsMenuItem)] = PrescriptionsRepository.CountAsync(patientId).Result,
                [typeof(AppointmentsMenuItem)] = AppointmentsRepository.CountAsync(patientId).Result + VideoCallRepository.CountAsync(patientId).Result,
                [typeof(DocumentsMenuItem)] = DocumentsRepository.CountAsync(patientId).Result + MessagesRepository.CountAsync(patientId).Result,
                [typeof(InvestigationsMenuItem)] = InvestigationsRepository.CountAsync(patientId).Result,
            };
            // Every count must be positive, so that the label check below cannot pass on a default
            // zero.
            Assert.All(counts.Values, count => Assert.True(count > 0));

            Assert.Contains(phone.All<Label>(), label => phone.Device.RunOnMain(() => label.Text) == "Ana Popescu");
            var feed = (List<FeedItem>)phone.Get("FeedItems");
            // The feed holds one item per section in this fixed order.
            Assert.Equal(new[] { Section.Prescriptions, Section.Appointments, Section.Messages, Section.Investigations }, feed.Select(item => item.Section));

            var pages = new Dictionary<Type, Type>
            {
                [typeof(PrescriptionsMenuItem)] = typeof(Sections.Prescriptions.Views.MainPage),
                [typeof(AppointmentsMenuItem)] = typeof(Sections.Appointments.Views.MainPage),
                [typeof(DocumentsMenuItem)] = typeof(Sections.Documents.Views.MainPage),
                [typeof(InvestigationsMenuItem)] = typeof(Sections.Investigations.Views.MainPage),
            };
            // Tiles are matched by their exact runtime type against the dictionary keys. After
            // each tap, `Back` must return home before the next tile is tried.
            foreach (var tile in phone.All<ContentView>().Where(view => pages.ContainsKey(view.GetType())))
            {
                Assert.Contains(phone.All<Label>(tile), label => phone.Device.RunOnMain(() => label.Text) == counts[tile.GetType()].ToString());
                phone.Tap(tile);
                phone.Until(() => phone.Page.GetType() == pages[tile.GetType()], pages[tile.GetType()].Name);
                phone.Back();
                phone.Shown<Views.MainPage>();
            }
            // By the order asserted above, `feed[2]` is the Messages item, and handling it opens
            // the Documents section. This matches the documents tile counting messages.
            phone.Execute("HandleFeedCommand", feed[2]);
            phone.Shown<Sections.Documents.Views.MainPage>();
        }

        [Fact]
        public void S4_MenuOpensItsPagesAndDialsSupport()
        {
            if (Isolation.Run(this)) return;
            using var phone = Phone.StartLoggedIn();
            phone.Execute("NavigateToMenuPageCommand");
            var menu = phone.Shown<Views.MenuPage>();
            // The tap recognizers are collected in tree order. Their `CommandParameter` values are
            // page types, and the assertion fixes both their set and their order.
            var taps = phone.All<View>(menu).SelectMany(view => view.GestureRecognizers.OfType<TapGestureRecognizer>()).ToList();
            Assert.Equal(new[] { typeof(Views.AccountPage), typeof(Views.SettingsPage), typeof(Views.PasswordPage), typeof(Views.FeedbackPage),
                typeof(Views.DataPrivacyPage), typeof(Views.HelpPage), typeof(Views.LoginPage) }, taps.Select(tap => tap.CommandParameter));
            foreach (var tap in taps)
            {
                // Each recognizer's command runs with its own parameter, including the `LoginPage`
                // entry, and `Back` must always lead to the menu again.
                phone.Execute(tap.Command, tap.CommandParameter);
                phone.Until(() => phone.Page.GetType() == (Type)tap.CommandParameter, tap.CommandParameter.ToString());
                phone.Back();
                phone.Shown<Views.MenuPage>();
            }

            phone.Execute("CallCommand");
            // Dialling is checked only through the device output containing the dial prefix.
            Assert.Contains("[device] dial ", phone.Output);
        }
    }
}
