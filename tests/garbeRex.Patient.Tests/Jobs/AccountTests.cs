/*
 * End-to-end scenarios that drive the app through a Phone, started either logged in or at home,
 * with phone.Store holding the server's records. Steps set view model properties and run commands
 * by name. They then wait with Until for a condition, given a label for it, or check the phone's
 * Output, where lines such as "[alert] title: text" and "[analytics]" record what the app showed
 * or sent. Each test begins with Isolation.Run(this) and returns at once when that gives true. The
 * static helpers at the end hold the shared steps: reaching a page from the menu, waiting for an
 * output line, finding the login button, entering the security code and picking from an address
 * list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using System.Windows.Input;
using ApiServer;
using garbeRex.Patient.Business.Models;
using garbeRex.Patient.Business.Repositories;
using garbeRex.Patient.Business.Translations;
using garbeRex.Patient.Configs;
using garbeRex.Patient.Models;
using garbeRex.Patient.Services;
using Xamarin.Forms;
using Xunit;

namespace garbeRex.Patient.Tests.Jobs
{
    public class AccountTests
    {
        [Fact]
        public void S5_LoginStoresTheTokenAndPatientSendsThePushTokensAndFetchesEverySection()
        {
            if (Isolation.Run(this)) return;
            using var phone = Phone.StartLoggedIn();

            Assert.Equal(Phone.User, AppStore.GetToken().UserName);
            var patient = PatientsRepository.GetAsync(Phone.User).Result;
            Assert.Equal(("Ana", "Popescu", 1L), (patient.FirstName, patient.LastName, patient.ServerId));
            // The store is read under its lock, and the entry for account 1 must have a non-empty
            // token.
            phone.Until(() => { lock (phone.Store) return phone.Store.PushTokens.TryGetValue(1, out var tokens) && !string.IsNullOrEmpty(tokens["token"]); }, "the push tokens sent");

            // Counts the server records whose PatientId is 1, the logged-in patient's server id.
            int Server(List<JsonObject> records) => records.Count(record => record.L("PatientId") == 1);
            Assert.Equal(Server(phone.Store.Prescriptions), PrescriptionsRepository.CountAsync(patient.Id).Result);
            Assert.Equal(Server(phone.Store.Investigations), InvestigationsRepository.CountAsync(patient.Id).Result);
            // Only documents with MessageId 0 are compared with the local document count.
            Assert.Equal(Server(phone.Store.Documents.Where(d => d.L("MessageId") == 0).ToList()), DocumentsRepository.CountAsync(patient.Id).Result);
            Assert.Equal(Server(phone.Store.Messages), MessagesRepository.CountAsync(patient.Id).Result);
            // Only appointments starting after now are expected locally.
            Assert.Equal(phone.Store.Appointments.Count(a => a.L("PatientId") == 1 && a.T("From") > DateTime.Now), AppointmentsRepository.CountAsync(patient.Id).Result);

            Assert.Equal("Ana Popescu", phone.Get("PatientFullName"));
            // The prescriptions badge value is re-read from the current page's BindingContext on
            // each check until it equals the server count.
            phone.Until(() => (int)Phone.Get(phone.Page.BindingContext, "PrescriptionNotificationValue") == Server(phone.Store.Prescriptions), "the prescriptions counted");
        }

        [Fact]
        public void S5_LoginKeepsEmptyFieldsDisabledAlertsAWrongPasswordAndAsksForTheSecurityCode()
        {
            if (Isolation.Run(this)) return;
            using var phone = Phone.StartAtHome();
            phone.Execute("NavigateToLoginPageCommand");
            phone.Shown<Views.LoginPage>();
            var login = LoginButton(phone);
            // The button stays disabled until both username and password are filled.
            Assert.False(phone.Device.RunOnMain(() => login.IsEnabled));
            phone.Set("Username", Phone.User);
            Assert.False(phone.Device.RunOnMain(() => login.IsEnabled));

            phone.Set("Password", "Gresita1");
            Assert.True(phone.Device.RunOnMain(() => login.IsEnabled));
            phone.Execute(login.Command);
            // A wrong password gives an alert with an empty title, stores no token and stays on
            // the login page.
            Seen(phone, "[alert] : " + TextResource.AuthenticationFailed);
            Assert.Null(AppStore.GetToken());
            phone.Shown<Views.LoginPage>();

            phone.Set("Username", "ion.ionescu");
            phone.Set("Password", "Pacient456");
            phone.Execute(login.Command);
            // The second account's correct password still stops at the security code field, with
            // the unregistered-device message.
            phone.Until(() => (bool)Phone.Get(phone.Page.BindingContext, "SecurityGridVisible"), "the security code field");
            Assert.Equal((true, true, TextResource.LoginErrorMessageUnregisteredDevice), ((bool)phone.Get("SecurityGridVisible"), (bool)phone.Get("SecurityCodeVisible"), phone.Get("SecurityMessage")));
            // Login is disabled again while the code is empty.
            Assert.False(phone.Device.RunOnMain(() => login.IsEnabled));
            EnterSecurityCode(phone);
            phone.Shown<Views.MainPage>();
            Assert.Equal("Ion Ionescu", phone.Get("PatientFullName"));
        }

        [Fact]
        public void S6_AccountPicksAddressAndPhotoAndSavesLocallyAndOnTheServer()
        {
            if (Isolation.Run(this)) return;
            using var phone = Phone.StartLoggedIn();
            // The photo bytes are written to face.png in GARBEREX_DEVICE_DIR.
            var photo = Path.Combine(Environment.GetEnvironmentVariable("GARBEREX_DEVICE_DIR"), "face.png");
            File.WriteAllBytes(photo, Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mP8z8BQDwAEhQGAhKmMIQAAAABJRU5ErkJggg=="));
            // GARBEREX_DEVICE_PICK names this file as the next picked item; once it is cleared
            // below, the pick is cancelled.
            Environment.SetEnvironmentVariable("GARBEREX_DEVICE_PICK", photo);

            // When the app is logged in, this command is expected to open AccountPage.
            phone.Execute("NavigateToLoginPageCommand");
            phone.Shown<Views.AccountPage>();
            // The form is usable once the view model is no longer busy and shows the street loaded
            // from the server.
            phone.Until(() => phone.Page.BindingContext is ViewModels.AccountPageViewModel { IsBusy: false, Street: "Strada Horea" }, "the server's profile");
            Assert.Equal(239, ((Country)phone.Get("SelectedCountry")).Id);

            // County list 1 and then city list 2 are filtered by prefix, and the named item is
            // chosen.
            Pick(phone, 1, "bra", "Brașov");
            Pick(phone, 2, "săc", "Săcele");
            phone.Execute("SelectPhotoCommand");
            phone.Until(() => Phone.Get(phone.Page.BindingContext, "Photo") is string photo && photo.StartsWith("data:image/png;base64,"), "the photo");
            // Picked again a while later (a second pick within 2 s is ignored) and cancelled: the photo stays.
            System.Threading.Thread.Sleep(2000);
            Environment.SetEnvironmentVariable("GARBEREX_DEVICE_PICK", null);
            phone.Execute("SelectPhotoCommand");
            phone.Until(() => !(bool)Phone.Get(phone.Page.BindingContext, "IsBusy"), "the pick done");
            // The cancelled pick leaves the earlier data URI in place.
            Assert.StartsWith("data:image/png;base64,", (string)phone.Get("Photo"));
            phone.Execute("SaveCommand");
            phone.Shown<Views.MainPage>();

            var patient = PatientsRepository.GetAsync(Phone.User).Result;
            var account = phone.Store.Accounts.Single(a => a.L("Id") == 1);
            // County 8 and city 27 are saved both in the local patient row and in the server's
            // account record, with the same photo.
            Assert.Equal((8L, 27L), (patient.CountyId, patient.CityId));
            Assert.Equal((8L, 27L, patient.Photo), (account.L("CountyId"), account.L("CityId"), account.S("Photo")));
            Assert.StartsWith("data:image/png;base64,", patient.Photo);
        }

        [Fact]
        public void S7_ChangePasswordValidatesSendsAndTheNextLoginNeedsTheNewOne()
        {
            if (Isolation.Run(this)) return;
            using var phone = Phone.StartLoggedIn();
            OpenFromMenu(phone, typeof(Views.PasswordPage));
            var sendCommand = phone.Get("SendCommand");
            var send = phone.All<Button>().Single(b => b.Command == sendCommand);
            phone.Set("OldPassword", "Gresita1");
            // Each of these pairs must leave Send disabled; in the last one the two entries
            // differ.
            foreach (var (password, confirmation) in new[] { ("Nou12", "Nou12"), ("Noooo123", "Noooo123"), ("Nou12345", "Nou12346") })
            {
                phone.Set("NewPassword", password);
                phone.Set("NewPasswordConfirmation", confirmation);
                Assert.False(phone.Device.RunOnMain(() => send.IsEnabled), password + " / " + confirmation);
            }
            // The entries now match, but the old password is wrong, so the server error alert
            // appears and the page stays.
            phone.Set("NewPasswordConfirmation", "Nou12345");
            phone.Execute(send.Command);
            Seen(phone, $"[alert] {TextResource.Warning}: {TextResource.ServerError}");
            phone.Shown<Views.PasswordPage>();

            // With the right old password the change succeeds and the app returns to the menu.
            phone.Set("OldPassword", Phone.Password);
            phone.Execute(send.Command);
            Seen(phone, "[alert] : " + TextResource.PasswordChanged);
            phone.Shown<Views.MenuPage>();

            // Logging in again rejects the old password and accepts the new one.
            OpenFromMenu(phone, typeof(Views.LoginPage));
            phone.Set("Password", Phone.Password);
            phone.Execute("LoginCommand");
            Seen(phone, "[alert] : " + TextResource.AuthenticationFailed);
            phone.Set("Password", "Nou12345");
            phone.Execute("LoginCommand");
            phone.Shown<Views.MainPage>();
        }

        [Fact]
        public void S8_SettingsPreviewsAndSavesTheLanguageAlertsAndPatientAndRebuildsHome()
        {
            if (Isolation.Run(this)) return;
            using var phone = Phone.StartLoggedIn();
            // Logs in as a second account first, keeping its home page so a later check can tell
            // that home was rebuilt.
            OpenFromMenu(phone, typeof(Views.LoginPage));
            phone.Set("Username", "ion.ionescu");
            phone.Set("Password", "Pacient456");
            phone.Execute("LoginCommand");
            EnterSecurityCode(phone);
            var ionHome = phone.Shown<Views.MainPage>();
            var ana = PatientsRepository.GetAsync(Phone.User).Result;
            // A copy of one of patient 1's prescriptions is added on the server under a fresh id,
            // with its drugs relinked. The final count then shows a fresh fetch for the patient
            // picked below.
            lock (phone.Store)
            {
                var prescription = phone.Store.Prescriptions.First(p => p.L("PatientId") == 1).DeepClone().AsObject();
                prescription["Id"] = phone.Store.NextId("Prescriptions");
                foreach (var drug in prescription["Drugs"].AsArray())
                    drug["PrescriptionId"] = prescription.L("Id");
                phone.Store.Prescriptions.Add(prescription);
            }

            OpenFromMenu(phone, typeof(Views.SettingsPage));
            phone.Until(() => ((List<SelectablePatient>)Phone.Get(phone.Page.BindingContext, "Patients"))?.Count == 2, "both patients");
            // The first label is the page title; it switches to English as soon as the language is
            // set, before saving.
            var title = phone.All<Label>().First();
            Assert.Equal(TextResource.Settings, phone.Device.RunOnMain(() => title.Text));
            phone.Execute("SetLanguageCommand", "en-US");
            Assert.Equal("Settings", phone.Device.RunOnMain(() => title.Text));
            // The page's only Switch is the alerts setting.
            var alerts = phone.All<Switch>().Single();
            phone.Device.RunOnMain(() => alerts.IsToggled = false);
            phone.Execute("SelectPatientCommand", ((List<SelectablePatient>)phone.Get("Patients")).Single(p => p.Patient.Id == ana.Id));
            phone.Execute("SaveSettingsCommand");

            // A MainPage other than the one remembered shows that home was rebuilt.
            phone.Until(() => phone.Page is Views.MainPage home && home != ionHome, "home rebuilt");
            phone.Device.WaitIdle();
            Assert.Equal("Ana Popescu", phone.Get("PatientFullName"));
            // Language, alerts and the token's user now follow the saved settings and the chosen
            // patient.
            Assert.Equal(("en-US", false, Phone.User), (AppStore.GetLanguageCode(), AppStore.GetAllertsState(), AppStore.GetToken().UserName));
            Assert.Equal(phone.Store.Prescriptions.Count(p => p.L("PatientId") == 1), PrescriptionsRepository.CountAsync(ana.Id).Result);
        }

        [Fact]
        public void S9_FeedbackAlertsEachMissingFieldThenSendsTheEvent()
        {
            if (Isolation.Run(this)) return;
            using var phone = Phone.StartAtHome();
            OpenFromMenu(phone, typeof(Views.FeedbackPage));
            var page = (Views.FeedbackPage)phone.Page;
            // Each Send with a field still missing shows that field's warning, in the order
            // subject, description, category; the field is filled after each check.
            foreach (var (warning, fill) in new (string, Action)[]
            {
                (TextResource.SubjectWarning, () => phone.Set("Subject", "Programari")),
                (TextResource.DescriptionWarning, () => phone.Set("Message", "Nu gasesc medicul")),
                (TextResource.CategoryWarning, () => phone.Execute("SelectCommand", phone.Named<Button>("BtnProblem"))),
            })
            {
                phone.Execute("SendCommand");
                Assert.Contains($"[alert] {TextResource.Warning}: {warning}", phone.Output);
                fill();
            }
            // With every field filled, Send returns to the menu and emits one analytics line
            // holding the message text.
            phone.Execute("SendCommand");
            phone.Shown<Views.MenuPage>();
            Seen(phone, "[analytics] User feedback");
            Assert.Contains("Nu gasesc medicul", phone.Output.Split('\n').Single(line => line.StartsWith("[analytics] User feedback")));
        }

        [Fact]
        public void S10_DataPrivacyOpensTheEmailComposerToTheOfficer()
        {
            if (Isolation.Run(this)) return;
            using var phone = Phone.StartAtHome();
            OpenFromMenu(phone, typeof(Views.DataPrivacyPage));
            Assert.Contains(phone.All<Label>(), label => phone.Device.RunOnMain(() => label.FormattedText?.ToString() ?? label.Text ?? "").Contains(TextResource.DataPrivacyText));
            var labels = phone.All<Label>();
            // The page holds exactly one span with a tap recognizer, and running its command opens
            // the email composer to the privacy officer.
            var tap = phone.Device.RunOnMain(() => labels.Where(l => l.FormattedText != null).SelectMany(l => l.FormattedText.Spans)
                .SelectMany(span => span.GestureRecognizers.OfType<TapGestureRecognizer>()).Single());
            phone.Execute(tap.Command);
            Assert.Contains("[device] email to dpo@privacy.example", phone.Output);
        }

        [Fact]
        public void S11_SleepDetachesTheCallHandlerAndResumeAttachesItAgain()
        {
            if (Isolation.Run(this)) return;
            using var phone = Phone.StartLoggedIn();
            // A call intent arrives while the app is in the background.
            phone.Device.Background();
            var call = new Android.Content.Intent();
            call.PutExtra(VoipConfig.VOIP_KEY, "1");
            call.PutExtra(VoipConfig.SESSION_KEY, "session-1");
            call.PutExtra(VoipConfig.TOKEN_KEY, "token-1");
            call.PutExtra(VoipConfig.CALL_FROM_KEY, "Dr. Ionescu Maria");
            phone.Device.DeliverIntent(call);
            // After 1.5 s of quiet, no call page has opened.
            phone.Device.WaitIdle(quiet: TimeSpan.FromSeconds(1.5));
            Assert.IsType<Views.MainPage>(phone.Page);

            phone.Device.Foreground();
            var video = phone.Shown<Sections.Appointments.Views.VideoCallPage>();
            // On return to the foreground the call page opens, and only one copy of it is on the
            // navigation stack.
            Assert.Single(phone.Device.RunOnMain(() => video.Navigation.NavigationStack.OfType<Sections.Appointments.Views.VideoCallPage>().ToList()));
        }

        /// <summary>Menu → the page of that type.</summary>
        static void OpenFromMenu(Phone phone, Type page)
        {
            // Asks for the menu only when it is not already showing.
            if (!(phone.Page is Views.MenuPage))
                phone.Execute("NavigateToMenuPageCommand");
            phone.Shown<Views.MenuPage>();
            phone.Execute("NavigateToPageCommand", page);
            // Goes on once the current page has exactly the requested type, then lets the device
            // settle.
            phone.Until(() => phone.Page.GetType() == page, page.Name);
            phone.Device.WaitIdle();
        }

        /// <summary>
        /// Waits until the output contains the given line, using the line as its label.
        /// </summary>
        static void Seen(Phone phone, string line) => phone.Until(() => phone.Output.Contains(line), line);

        static Button LoginButton(Phone phone)
        {
            var command = phone.Get("LoginCommand");
            // The button is found by reference equality with the Command bound to it.
            return phone.All<Button>().Single(b => b.Command == command);
        }

        /// <summary>Types the code the server sent for this device and logs in again.</summary>
        static void EnterSecurityCode(Phone phone)
        {
            phone.Until(() => (bool)Phone.Get(phone.Page.BindingContext, "SecurityGridVisible"), "the security code field");
            // Single throws unless the store holds exactly one pending code.
            phone.Set("SecurityCode", phone.Store.PendingCodes.Values.Single());
            phone.Execute("LoginCommand");
        }

        /// <summary>Opens the address list (0 countries, 1 counties, 2 cities), types the prefix and picks the item.</summary>
        static void Pick(Phone phone, int list, string prefix, string name)
        {
            phone.Execute("SetFilterItemsCommand", list);
            Assert.True((bool)phone.Get("FilterVisible"));
            phone.Set("FilterText", prefix);
            var items = (List<ValueNameModel>)phone.Get("FilterItems");
            // Every listed item must start with the prefix, ignoring case, and picking one must
            // hide the list.
            Assert.All(items, item => Assert.StartsWith(prefix, item.Name, StringComparison.OrdinalIgnoreCase));
            phone.Set("SelectedFilterItem", items.Single(item => item.Name == name));
            Assert.False((bool)phone.Get("FilterVisible"));
        }
    }
}
