/*
 * Drives the patient app's appointments section end to end. Each test starts a Phone either on the
 * home screen or already logged in, then works it through taps, bound commands, and property reads
 * on the current page's binding context. Test data arrives two ways: as JSON rows added to the
 * server's Store under its lock, or as rows saved straight into the phone's repositories for the
 * patient id read on the main thread. The helpers at the end chain the navigation:
 * OpenAppointments waits for the list, OpenFilterPage goes on to the filter page, SearchCardiology
 * searches from there, and BookSlot books from the physicians page that results. Waits go through
 * Until with a text naming what is awaited.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading;
using ApiServer;
using garbeRex.Patient.Business.Models;
using garbeRex.Patient.Business.Repositories;
using garbeRex.Patient.Business.Translations;
using garbeRex.Patient.ContentViews;
using garbeRex.Patient.Sections.Appointments.ContentViews;
using garbeRex.Patient.Sections.Appointments.Controls;
using garbeRex.Patient.Sections.Appointments.Models;
using garbeRex.Patient.Sections.Appointments.Views;
using Microsoft.Extensions.DependencyInjection;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Maps;
using Xunit;
using AppointmentsPage = garbeRex.Patient.Sections.Appointments.Views.MainPage;
using Switch = Xamarin.Forms.Switch;

namespace garbeRex.Patient.Tests.Jobs
{
    public class AppointmentsTests
    {
        /// <summary>Cluj-Napoca, near the seeded Cluj physicians.</summary>
        const string Cluj = "46.77,23.59";

        [Fact]
        public void A1_AppointmentsListsStoredCallsAndTheServersFutureAppointments()
        {
            // When Isolation.Run returns true the test returns at once, so the body below only
            // runs when it returns false. Every test in both classes opens this way.
            if (Isolation.Run(this)) return;
            using var phone = Phone.StartAtHome();
            // The dialog answer is set before the tile is tapped. While logged out, that tap ends
            // on the login page with the unavailable-functionality alert asserted below.
            phone.Device.AnswerDialog(TextResource.Authentication);
            TapAppointmentsTile(phone);
            phone.Shown<Views.LoginPage>();
            Assert.Contains($"[alert] {TextResource.UnavailableFunctionality}: {TextResource.NotLoggedInAppointment}", phone.Device.Dialogs);
            phone.Set("Username", Phone.User);
            phone.Set("Password", Phone.Password);
            phone.Execute("LoginCommand");
            phone.Shown<Views.MainPage>();

            // The patient id is read on the main thread; the stored call below is saved under it,
            // dated a day back, with a physician built inline.
            int patientId = phone.Device.RunOnMain(() => App.Patient.Id);
            VideoCallRepository.SaveAsync(new VideoCall { Physician = new Physician { Id = 2, FirstName = "Andrei", LastName = "Popa" }, SessionId = "s1", Date = DateTime.Now.AddDays(-1) }, patientId).Wait();
            OpenAppointments(phone);
            var items = (List<MainListItem>)phone.Get("Items");
            // Exactly one appointment row is listed (server id 1), next to the single stored call
            // with session s1.
            Assert.Equal(new long[] { 1 }, items.Where(i => i.Appointment != null).Select(i => i.Appointment.ServerId));
            Assert.Equal("s1", items.Single(i => i.VideoCall != null).VideoCall.SessionId);

            // Booked meanwhile at the clinic: the pull to refresh brings it.
            var later = DateTime.Today.AddDays(9).AddHours(10);
            // The server store is edited under its own lock. The row starts nine days ahead at
            // 10:00 and lasts 20 minutes.
            lock (phone.Store)
                phone.Store.Appointments.Add(new JsonObject { ["Id"] = 50, ["PatientId"] = 1, ["PhysicianId"] = 3, ["From"] = later, ["To"] = later.AddMinutes(20), ["ConsultReason"] = "Eczema", ["Status"] = 1 });
            phone.Execute("RefreshCommand");
            // The page's binding context is read afresh on each check through the static
            // Phone.Get, so the list the refresh produces is the one examined.
            phone.Until(() => ((List<MainListItem>)Phone.Get(phone.Page.BindingContext, "Items")).Any(i => i.Appointment?.ServerId == 50), "the new appointment listed");
        }

        [Fact]
        public void A2_ExpandingAnAppointmentShowsThePhysiciansAddressAndPhone()
        {
            if (Isolation.Run(this)) return;
            using var phone = Phone.StartLoggedIn();
            // Booked earlier on this phone: the physician's address and phone are stored with it.
            int patientId = phone.Device.RunOnMain(() => App.Patient.Id);
            var from = DateTime.Today.AddDays(4).AddHours(12);
            var physician = new Physician { Id = 3, FirstName = "Elena", LastName = "Dumitrescu", Address = "Bulevardul Magheru 8, Bucuresti", PhoneNo = "0212000103" };
            // Uploaded set to true with ServerId 70 saves the row as already known to the server.
            // The physician object passed alongside supplies the address and phone that the card
            // shows.
            AppointmentsRepository.SaveAsync(new Appointment { PhysicianId = 3, From = from, To = from.AddMinutes(20), ServerId = 70, Uploaded = true, Status = 2 }, physician, patientId).Wait();

            OpenAppointments(phone);
            // Picks the one item view whose bound appointment has server id 70. Each binding
            // context is read on the main thread, and Single fails if no view or more than one
            // matches.
            var card = phone.All<AppointmentItemView>().Single(v => phone.Device.RunOnMain(() => ((MainListItem)v.BindingContext).Appointment.ServerId) == 70);
            // The details grid is fetched before the tap so that its visibility can be checked
            // after the expand frame is tapped.
            var details = phone.Device.RunOnMain(() => card.FindByName<Grid>("ExpandableGrid"));
            phone.Tap(phone.Device.RunOnMain(() => card.FindByName<Frame>("ExpandFrame")));
            Assert.True(phone.Device.RunOnMain(() => details.IsVisible));
            // Only labels inside the expanded details grid are collected, so the address and phone
            // must come from this card.
            var texts = phone.All<Label>(details).Select(l => l.Text).ToList();
            Assert.Contains("Bulevardul Magheru 8, Bucuresti", texts);
            Assert.Contains("0212000103", texts);
        }

        [Fact]
        public void A3_SearchShowsTheFilteredPhysiciansOrNoResults()
        {
            if (Isolation.Run(this)) return;
            // Sets the device location before the phone starts. The map test below expects its
            // centre at this value.
            Environment.SetEnvironmentVariable("GARBEREX_DEVICE_LOCATION", Cluj);
            using var phone = Phone.StartLoggedIn();
            OpenFilterPage(phone);
            // The distance slider's tick markers stand on its steps, inside it.
            var distance = phone.All<SteppedSlider>().Single();
            var markers = phone.Device.RunOnMain(() => distance.FindByName<AbsoluteLayout>("AbsoluteLayoutMarkers"));
            // Waits for layout: all 8 markers exist and the first has moved off X 0. Then each
            // marker's right edge must lie between zero and the layout's width.
            phone.Until(() => markers.Children.Count == 8 && markers.Children[0].Bounds.X > 0, "the tick markers");
            Assert.All(phone.Device.RunOnMain(() => markers.Children.Select(m => m.Bounds.Right).ToList()), right => Assert.InRange(right, 0, markers.Width));
            // Each of the four specialty codes is selected by tapping its button inside the
            // lsSpecialities layout.
            foreach (var code in new[] { "CARDIO", "DERMATO", "ENDOCRINE", "FAMILIE" })
                phone.Tap(phone.All<Button>(phone.Named<FlexLayout>("lsSpecialities")).Single(b => b.Text == code));
            // The page's only switch is turned on from the main thread, where every UI property in
            // these tests is set, before ChangeAppointmentTypeCommand runs.
            var cas = phone.All<Switch>().Single();
            phone.Device.RunOnMain(() => cas.IsToggled = true);
            phone.Execute("ChangeAppointmentTypeCommand");
            var slider = phone.All<Slider>().Single();
            // Slider position 4 gives a RangeInKm of 10, as the next line asserts.
            phone.Device.RunOnMain(() => slider.Value = 4);
            Assert.Equal(10d, phone.Get("RangeInKm"));
            phone.Execute("SearchCommand");

            phone.Shown<PhysiciansPage>();
            // IsRefreshing turning false marks the physicians as loaded.
            phone.Until(() => !(bool)Phone.Get(phone.Page.BindingContext, "IsRefreshing"), "the physicians");
            var rows = (List<PhysiciansListItem>)phone.Get("ListViewPhysicians");
            // Physicians come back with ids 1, 7, 2 in that order. The first row has a third slot,
            // and the second has no first slot.
            Assert.Equal(new long[] { 1, 7, 2 }, rows.Select(r => r.Physician.Id));
            Assert.NotNull(rows[0].Appointment3);
            Assert.Null(rows[1].Appointment1);
            // Labels across the whole page must include a physician's phone number and the first
            // row's first slot time formatted HH:mm.
            var labels = phone.All<Label>().Select(l => l.Text).ToList();
            Assert.Contains("0264100107", labels);
            Assert.Contains(rows[0].Appointment1.From.ToString("HH:mm"), labels);

            phone.Back();
            // Back on the filter page, a name that no physician matches ends with the no results
            // frame shown instead of rows.
            phone.Set("Name", "Zamfir");
            phone.Execute("SearchCommand");
            phone.Shown<PhysiciansPage>();
            phone.Until(() => (bool)Phone.Get(phone.Page.BindingContext, "NoResultsFrameVisible"), "the no results frame");
        }

        [Fact]
        public void A4_FavouritesTabListsTheServersFavouritesAndOpensOne()
        {
            if (Isolation.Run(this)) return;
            Environment.SetEnvironmentVariable("GARBEREX_DEVICE_LOCATION", Cluj);
            using var phone = Phone.StartLoggedIn();
            OpenFilterPage(phone);
            phone.Tap(phone.Named<Label>("TabFavouritesHeader"));
            // The favourites tab counts as loaded once its Physicians property stops being null
            // after the header tap.
            phone.Until(() => Phone.Get(phone.Page.BindingContext, "Physicians") != null, "the favourites");
            var favourites = phone.All<ViewCell>(phone.Named<ListView>("TabFavourites"));
            // Favourites are listed as ids 2 then 1, each cell bound to a Physician.
            Assert.Equal(new long[] { 2, 1 }, favourites.Select(c => ((Physician)c.BindingContext).Id));

            // Tapping the second favourite opens the physicians page with that physician alone.
            phone.Tap(favourites[1].View);
            phone.Shown<PhysiciansPage>();
            phone.Until(() => !(bool)Phone.Get(phone.Page.BindingContext, "IsRefreshing"), "the physician");
            Assert.Equal(1, ((List<PhysiciansListItem>)phone.Get("ListViewPhysicians")).Single().Physician.Id);
        }

        [Fact]
        public void A5_MapPinsTheUserAndThePhysiciansAroundTheUser()
        {
            if (Isolation.Run(this)) return;
            Environment.SetEnvironmentVariable("GARBEREX_DEVICE_LOCATION", Cluj);
            using var phone = Phone.StartLoggedIn();
            SearchCardiology(phone);
            phone.Execute("NavigateToMapCommand");
            phone.Shown<PhysiciansMapPage>();
            var map = phone.Named<Map>("map");
            // The map is ready once it has a visible region. Its centre must equal the device
            // location set above.
            phone.Until(() => map.VisibleRegion != null, "the map centred");
            var pins = phone.Device.RunOnMain(() => map.Pins.ToList());
            // Exactly two pins in order: the user's own, labelled with the MyLocation text, then
            // the single cardiology physician.
            Assert.Equal(new[] { TextResource.MyLocation, "Ionescu Maria" }, pins.Select(p => p.Label));
            Assert.Equal(new Position(46.77, 23.589), pins[1].Position);
            Assert.Equal(new Position(46.77, 23.59), phone.Device.RunOnMain(() => map.VisibleRegion.Center));
        }

        [Fact]
        public void A6_CallingAPhysicianOpensTheDialer()
        {
            if (Isolation.Run(this)) return;
            Environment.SetEnvironmentVariable("GARBEREX_DEVICE_LOCATION", Cluj);
            using var phone = Phone.StartLoggedIn();
            OpenFilterPage(phone);
            phone.Tap(phone.All<Button>(phone.Named<FlexLayout>("lsSpecialities")).Single(b => b.Text == "ENDOCRINE"));
            phone.Execute("SearchCommand");
            phone.Shown<PhysiciansPage>();
            phone.Until(() => !(bool)Phone.Get(phone.Page.BindingContext, "IsRefreshing"), "the physicians");
            // The endocrinology search shows a phone number label. The tap goes to its parent
            // view, and the device output then logs a dial to that number.
            var phoneLabel = phone.All<Label>().Single(l => l.Text == "0264100107");
            phone.Tap((View)phone.Device.RunOnMain(() => phoneLabel.Parent));
            Assert.Contains("[device] dial 0264100107", phone.Output);
        }

        [Fact]
        public void A7_BookingAFreeSlotSavesItPostsItAndListsIt()
        {
            if (Isolation.Run(this)) return;
            Environment.SetEnvironmentVariable("GARBEREX_DEVICE_LOCATION", Cluj);
            using var phone = Phone.StartLoggedIn();
            SearchCardiology(phone);
            // BookSlot taps the first slot card, fills the form and saves, returning the slot's
            // start.
            var slot = BookSlot(phone);
            phone.Shown<AppointmentsPage>();
            // Items may still be null right after navigating back, so a missing list reads as
            // false until the booking appears.
            phone.Until(() => ((List<MainListItem>)Phone.Get(phone.Page.BindingContext, "Items"))?.Any(i => i.Appointment?.From == slot) == true, "the booking listed");
            JsonObject posted;
            // The booking is the last row the server store received. Its reason and physician 1
            // come from BookSlot and the cardiology search.
            lock (phone.Store)
                posted = phone.Store.Appointments.Last();
            Assert.Equal("Durere in piept", (string)posted["ConsultReason"]);
            Assert.Equal(1, (long)posted["PhysicianId"]);
            int patientId = phone.Device.RunOnMain(() => App.Patient.Id);
            // The local row at that start is marked uploaded and keeps the id the server gave the
            // posted row.
            var saved = AppointmentsRepository.GetAllAsync(patientId).Result.Single(a => a.From == slot);
            Assert.True(saved.Uploaded);
            Assert.Equal((long)posted["Id"], saved.ServerId);
        }

        [Fact]
        public void A7_TakenSlotIsRemovedAndOfflineBookingIsUploadedLater()
        {
            if (Isolation.Run(this)) return;
            Environment.SetEnvironmentVariable("GARBEREX_DEVICE_LOCATION", Cluj);
            using var phone = Phone.StartLoggedIn();
            int patientId = phone.Device.RunOnMain(() => App.Patient.Id);

            // Taken meanwhile: 409, the conflict alert and no local row.
            SearchCardiology(phone);
            // The callback adds a server row at the slot's start after the card is read and before
            // it is tapped, so the server already holds that time when the save arrives. The app
            // then returns to the physicians page without a local row.
            var taken = BookSlot(phone, before: from =>
            {
                lock (phone.Store)
                    phone.Store.Appointments.Add(new JsonObject { ["Id"] = 60, ["PatientId"] = 2, ["PhysicianId"] = 1, ["From"] = from, ["To"] = from.AddMinutes(30), ["Status"] = 2 });
            });
            phone.Shown<PhysiciansPage>();
            Assert.Contains($"[alert] {TextResource.Warning}: {TextResource.AppointmentConflictMessage}", phone.Device.Dialogs);
            Assert.DoesNotContain(AppointmentsRepository.GetAllAsync(patientId).Result, a => a.From == taken);
            // Waits for the physicians to reload with physician 1's slots no longer starting at
            // the taken time. Appointment2 and Appointment3 may be null, hence the
            // null-conditional reads.
            phone.Until(() => !(bool)Phone.Get(phone.Page.BindingContext, "IsRefreshing")
                && ((List<PhysiciansListItem>)Phone.Get(phone.Page.BindingContext, "ListViewPhysicians")).Single(r => r.Physician.Id == 1) is var row
                && row.Appointment1.From != taken && row.Appointment2?.From != taken && row.Appointment3?.From != taken, "the physicians reloaded without the taken slot");

            // Offline: kept locally, then uploaded by the next refresh.
            int port = new Uri(phone.Server.Urls.First()).Port;
            phone.Server.StopAsync().Wait();
            // skip: 1 takes the second slot card. With the server stopped, the save ends in the
            // server error alert.
            var offline = BookSlot(phone, skip: 1);
            phone.Until(() => phone.Device.Dialogs.Contains($"[alert] {TextResource.Warning}: {TextResource.ServerError}"), "the server error");
            // Saved again while still offline: the same local booking.
            phone.Execute("SaveCommand");
            phone.Until(() => phone.Device.Dialogs.Count(d => d == $"[alert] {TextResource.Warning}: {TextResource.ServerError}") == 2, "the second server error");
            // Still exactly one local row at that start, and not uploaded: saving twice did not
            // add a second row.
            Assert.False(AppointmentsRepository.GetAllAsync(patientId).Result.Single(a => a.From == offline).Uploaded);

            // The phone's access tokens are copied into the new server's store so the app's
            // existing token is known there.
            var server = ApiServerHost.Start($"http://127.0.0.1:{port}");
            try
            {
                var store = server.Services.GetRequiredService<Store>();
                foreach (var token in phone.Store.AccessTokens)
                    store.AccessTokens[token.Key] = token.Value;
                // Three Backs lead from the add page past the physicians and filter pages to the
                // appointments list.
                phone.Back();
                phone.Back();
                phone.Back();
                phone.Shown<AppointmentsPage>();
                phone.Execute("RefreshCommand");
                phone.Until(() => !(bool)Phone.Get(phone.Page.BindingContext, "IsRefreshing"), "the refresh done");
                Assert.True(AppointmentsRepository.GetAllAsync(patientId).Result.Single(a => a.From == offline).Uploaded);
                lock (store)
                    Assert.Contains(store.Appointments, a => a["From"].GetValue<DateTime>() == offline);
            }
            finally
            {
                // Stopped in finally so the port is released even when an assertion above fails.
                server.StopAsync().Wait();
            }
        }

        [Fact]
        public void A8_AnsweredVideoCallRunsAndIsListedAfterItEnds()
        {
            if (Isolation.Run(this)) return;
            using var phone = Phone.StartLoggedIn();
            // A VoIP push carrying a session, a token and the caller as JSON, handed to the
            // Firebase messaging service on the main thread.
            phone.Device.RunOnMain(() => new Plugin.FirebasePushNotification.PNFirebaseMessagingService().OnMessageReceived(new Dictionary<string, string>
            {
                [Configs.VoipConfig.VOIP_KEY] = "1",
                [Configs.VoipConfig.SESSION_KEY] = "session-7",
                [Configs.VoipConfig.TOKEN_KEY] = "token-7",
                [Configs.VoipConfig.CALL_FROM_KEY] = "{\"Id\":1,\"FirstName\":\"Maria\",\"LastName\":\"Ionescu\"}"
            }));
            // WaitIdle lets the push handling finish before the ringing call is accepted through
            // Android's telecom service.
            phone.Device.WaitIdle();
            phone.Device.RunOnMain(() => ((Android.Telecom.TelecomManager)Android.App.Application.Context.GetSystemService(Android.Content.Context.TelecomService)).AcceptRingingCall());
            phone.Shown<VideoCallPage>();
            // The call counts as running once the subscriber's video is visible.
            phone.Until(() => (bool)Phone.Get(phone.Page.BindingContext, "IsSubscriberVisible"), "the physician's video");
            phone.Execute("ChangeMicrophoneStateCommand");
            phone.Execute("ChangeCameraStateCommand");
            phone.Execute("SwapCameraCommand");
            Assert.True((bool)phone.Get("IsMicrophoneOff"));
            Assert.True((bool)phone.Get("IsCameraOff"));
            // With the microphone toggled off, OpenTok no longer publishes audio.
            Assert.False(Xamarin.Forms.OpenTok.Service.CrossOpenTok.Current.IsAudioPublishingEnabled);
            phone.Execute("EndCallCommand");

            phone.Shown<AppointmentsPage>();
            // Ending the call returns to the appointments list, which then holds the call by its
            // session with the caller's first name.
            phone.Until(() => ((List<MainListItem>)Phone.Get(phone.Page.BindingContext, "Items"))?.Any(i => i.VideoCall?.SessionId == "session-7") == true, "the call listed");
            Assert.Equal("Maria", ((List<MainListItem>)phone.Get("Items")).Single(i => i.VideoCall != null).VideoCall.Physician.FirstName);
        }

        [Fact]
        public void A9_TokenRefreshSendsTheTokensToTheServer()
        {
            if (Isolation.Run(this)) return;
            using var phone = Phone.StartLoggedIn();
            // Counts the app's answered posts of the tokens to this phone's server.
            string alerts = phone.Server.Urls.First() + "/api/patient/alerts";
            int posts = 0;
            // Listens to System.Net.Http activities with all data sampled so stopped activities
            // carry their tags. The count uses Interlocked because the callback can run off the
            // test thread.
            using var listener = new ActivityListener
            {
                ShouldListenTo = source => source.Name == "System.Net.Http",
                Sample = (ref ActivityCreationOptions<ActivityContext> _) => ActivitySamplingResult.AllData,
                ActivityStopped = a => { if ((string)a.GetTagItem("url.full") == alerts) Interlocked.Increment(ref posts); }
            };
            // Registered before the token refresh so its post is counted.
            ActivitySource.AddActivityListener(listener);
            phone.Device.RunOnMain(() => new Plugin.FirebasePushNotification.PNFirebaseMessagingService().OnNewToken("x"));
            // The server stores the new token under entry 1. A matching voip_token in the same
            // entry is asserted at the end.
            phone.Until(() => { lock (phone.Store) return phone.Store.PushTokens.TryGetValue(1, out var t) && t["token"] == "x"; }, "the new token posted");
            phone.Until(() => posts > 0, "the post answered");
            // A second post for the same refresh would have been answered by now.
            Thread.Sleep(1000);
            // After the pause exactly one answered post is allowed.
            Assert.Equal(1, posts);
            lock (phone.Store)
                Assert.Equal("x", phone.Store.PushTokens[1]["voip_token"]);
        }

        /// <summary>
        /// Taps the first view inside the single appointments menu tile that has a gesture
        /// recognizer.
        /// </summary>
        static void TapAppointmentsTile(Phone phone) =>
            phone.Tap(phone.All<View>(phone.All<AppointmentsMenuItem>().Single()).First(v => v.GestureRecognizers.Count > 0));

        /// <summary>Home → the Appointments tile; waits for the list to load.</summary>
        static void OpenAppointments(Phone phone)
        {
            TapAppointmentsTile(phone);
            phone.Shown<AppointmentsPage>();
            phone.Until(() => !(bool)Phone.Get(phone.Page.BindingContext, "IsRefreshing"), "the appointments loaded");
        }

        static void OpenFilterPage(Phone phone)
        {
            OpenAppointments(phone);
            phone.Execute("NavigateToFilterPageCommand");
            phone.Shown<FilterPage>();
        }

        static void SearchCardiology(Phone phone)
        {
            OpenFilterPage(phone);
            phone.Tap(phone.All<Button>(phone.Named<FlexLayout>("lsSpecialities")).Single(b => b.Text == "CARDIO"));
            phone.Execute("SearchCommand");
            phone.Shown<PhysiciansPage>();
            phone.Until(() => !(bool)Phone.Get(phone.Page.BindingContext, "IsRefreshing"), "the physicians");
        }

        /// <summary>On the physicians page: taps a slot card (before: runs with its start first), fills the
        /// add-appointment page and saves; returns the slot's start.</summary>
        static DateTime BookSlot(Phone phone, int skip = 0, Action<DateTime> before = null)
        {
            // Slot cards are frames bound to an Appointment. skip passes over that many cards, and
            // First throws when none are left.
            var card = phone.All<Frame>().Where(f => f.BindingContext is Appointment).Skip(skip).First();
            var from = phone.Device.RunOnMain(() => ((Appointment)card.BindingContext).From);
            // before runs after the start is read and before the tap, so the callback sees the
            // same start that is returned.
            before?.Invoke(from);
            phone.Tap(card);
            phone.Shown<AddAppointmentPage>();
            // The first two entries receive first and last name and the page's only editor
            // receives the reason, all set together on the main thread.
            var entries = phone.All<Entry>();
            var reason = phone.All<Editor>().Single();
            phone.Device.RunOnMain(() =>
            {
                entries[0].Text = "Ana";
                entries[1].Text = "Popescu";
                reason.Text = "Durere in piept";
            });
            phone.Execute("SaveCommand");
            return from;
        }
    }
}
