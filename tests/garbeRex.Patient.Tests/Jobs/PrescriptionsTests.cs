/*
 * Exercises the prescriptions and investigations sections end to end on a simulated phone, driving
 * view-model commands by name and reading bound properties back. Each test starts a Phone, at home
 * or already logged in, opens a section through the Open helper, then checks the list, a detail
 * page or the PDF page. Server data is changed by adding JSON objects to phone.Store under its
 * lock, and RefreshCommand then pulls them into the list. NewConsult builds the consult those
 * additions share.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using garbeRex.Patient.Business.Models;
using garbeRex.Patient.Business.Models.Prescription;
using garbeRex.Patient.Business.Repositories;
using garbeRex.Patient.Business.Translations;
using garbeRex.Patient.Models;
using garbeRex.Patient.Sections.Investigations.ContentViews;
using garbeRex.Patient.Sections.Investigations.Views;
using garbeRex.Patient.Sections.Prescriptions.Views;
using Xamarin.Forms;
using Xunit;
using InvestigationsPage = garbeRex.Patient.Sections.Investigations.Views.MainPage;
using PrescriptionsPage = garbeRex.Patient.Sections.Prescriptions.Views.MainPage;

namespace garbeRex.Patient.Tests.Jobs
{
    /// <summary>
    /// Each test first hands itself to Isolation.Run and continues only when that returns false, so
    /// every test opens its own Phone inside a using block that disposes it at the end.
    /// </summary>
    public class PrescriptionsTests
    {
        [Fact]
        public void P1_PrescriptionsListsStoredPrescriptionsAndTheServersNewOne()
        {
            if (Isolation.Run(this)) return;
            using var phone = Phone.StartAtHome();
            // The answer for the authentication dialog is set before the section is opened, so the
            // flow does not wait on that prompt.
            phone.Device.AnswerDialog(TextResource.Authentication);
            // Opening Prescriptions while logged out must land on the login page and raise the
            // unavailable-functionality alert with the not-logged-in reason.
            phone.Execute("NavigateToSectionCommand", (int)Section.Prescriptions);
            phone.Shown<Views.LoginPage>();
            Assert.Contains($"[alert] {TextResource.UnavailableFunctionality}: {TextResource.NotLoggedInPrescription}", phone.Device.Dialogs);
            phone.Set("Username", Phone.User);
            phone.Set("Password", Phone.Password);
            phone.Execute("LoginCommand");
            phone.Shown<Views.MainPage>();

            Open<PrescriptionsPage>(phone, Section.Prescriptions);
            // Stored prescriptions come back as a List in Id order 1, 2; the first one's summary
            // joins its drug names with ", ".
            var stored = (List<Prescription>)phone.Get("Prescriptions");
            Assert.Equal(new long[] { 1, 2 }, stored.Select(p => p.Id));
            Assert.Equal("Amoxicilina, Paracetamol", stored[0].DrugsSummary);
            // DaysRemaining of the first drug is 5 for the first prescription and already 0 for
            // the second.
            Assert.Equal(5, stored[0].Drugs[0].DaysRemaining);
            Assert.Equal(0, stored[1].Drugs[0].DaysRemaining);

            // The addition is made under the store's lock, so it never overlaps other code that
            // locks the same store.
            lock (phone.Store)
                phone.Store.Prescriptions.Add(new JsonObject
                {
                    ["Id"] = 3, ["PatientId"] = 1, ["PhysicianId"] = 2, ["Series"] = "CJ", ["No"] = "0012400", ["Date"] = DateTime.Now.AddDays(-1),
                    ["PhysicianName"] = "Popa Andrei", ["PhysicianPhoneNo"] = "0264100102",
                    ["Drugs"] = new JsonArray(new JsonObject { ["Id"] = 4, ["PrescriptionId"] = 3, ["ComercialName"] = "Ibuprofen", ["Dose"] = "3x1/zi", ["NoDaysTreatment"] = 7 })
                });
            // IsRefreshing is polled until false; reading the list before then would still return
            // the pre-refresh contents.
            phone.Execute("RefreshCommand");
            phone.Until(() => !(bool)Phone.Get(phone.Page.BindingContext, "IsRefreshing"), "the refresh");
            var refreshed = (List<Prescription>)phone.Get("Prescriptions");
            // The server's new prescription, dated yesterday, comes first, ahead of stored 1 and
            // 2.
            Assert.Equal(new long[] { 3, 1, 2 }, refreshed.Select(p => p.Id));
            // Worked case: 7 treatment days started one day ago leaves 6.
            Assert.Equal(6, refreshed[0].Drugs.Single().DaysRemaining);
            // App.Patient.Id is read on the main thread, and the repository count of 3 shows the
            // new prescription was saved locally, not only shown.
            Assert.Equal(3, PrescriptionsRepository.CountAsync(phone.Device.RunOnMain(() => App.Patient.Id)).Result);
        }

        [Fact]
        public void P2_PrescriptionShowsItsHeaderAndDrugsAndCallsThePhysician()
        {
            if (Isolation.Run(this)) return;
            using var phone = Phone.StartLoggedIn();
            Open<PrescriptionsPage>(phone, Section.Prescriptions);
            // Tapping the first cell's view opens the prescription with Id 1, whose header values
            // are checked below.
            phone.Tap(phone.All<ViewCell>(phone.All<ListView>().Single())[0].View);

            phone.Shown<PrescriptionPage>();
            var labels = phone.All<Label>().Select(l => l.Text).ToList();
            Assert.Contains("CJ", labels);
            Assert.Contains("0012345", labels);
            // The date is shown as dd.MM.yyyy, five days back from today.
            Assert.Contains(DateTime.Now.AddDays(-5).ToString("dd.MM.yyyy"), labels);
            foreach (var text in new[] { "Popa Andrei", "0264100102", "CAS Cluj", "C-1023", "1234567", "A12345", "Medic de familie" })
                Assert.Contains(text, labels);

            var drugs = phone.All<ViewCell>(phone.All<ListView>().Single());
            // BindingContext is read on the main thread; the drugs keep their stored order.
            Assert.Equal(new[] { "Amoxicilina", "Paracetamol" }, drugs.Select(d => phone.Device.RunOnMain(() => ((PrescriptionDrug)d.BindingContext).ComercialName)));
            var frames = phone.All<Frame>(drugs[0].View);
            var drugLabels = phone.All<Label>(drugs[0].View);
            phone.Device.RunOnMain(() =>
            {
                // 2x1/zi: the morning and evening dots lit; 5 of 10 days left: green.
                var (accent, fade) = ((Color)Application.Current.Resources["GreenAccentColor"], (Color)Application.Current.Resources["GreenColorFade"]);
                // Only frames 16 high are the dose dots; other frames in the cell are ignored.
                Assert.Equal(new[] { accent, fade, accent }, frames.Where(f => f.HeightRequest == 16).Select(f => f.BackgroundColor));
                // The days-left value is the label right after the SufficientTreatmentFor caption,
                // so it depends on that label order in the cell.
                var daysLeft = drugLabels[drugLabels.FindIndex(l => l.Text == TextResource.SufficientTreatmentFor) + 1];
                Assert.Equal(("5", Color.Green), (daysLeft.Text, daysLeft.TextColor));
            });

            // CallCommand dials the physician's phone number shown in the header.
            phone.Execute("CallCommand");
            Assert.Contains("[device] dial 0264100102", phone.Output);
        }

        [Fact]
        public void P3_PrescriptionPdfIsShownBrightAndSharedAndPrinted()
        {
            if (Isolation.Run(this)) return;
            using var phone = Phone.StartLoggedIn();
            Open<PrescriptionsPage>(phone, Section.Prescriptions);
            // The command takes the Prescription itself as its parameter, here the first listed
            // one.
            phone.Execute("NavigateToPrescriptionCommand", ((List<Prescription>)phone.Get("Prescriptions"))[0]);
            phone.Shown<PrescriptionPage>();
            phone.Execute("NavigateToPdfPageCommand");

            phone.Shown<PrescriptionPdfPage>();
            var window = phone.Device.Activity.Window;
            // Waits for the PDF stream to load and the window brightness to be forced to 1f, the
            // maximum, while the PDF is on screen.
            phone.Until(() => Phone.Get(phone.Page.BindingContext, "PdfStream") != null && window.Attributes.ScreenBrightness == 1f, "the PDF at full brightness");
            var viewer = phone.Named<Syncfusion.SfPdfViewer.XForms.SfPdfViewer>("PdfViewerControl");
            Assert.NotNull(phone.Device.RunOnMain(() => viewer.InputFileStream));
            // Share and Print are found by their translated text and tapped in page order.
            var buttons = phone.All<Button>().Where(b => b.Text == TextResource.Share || b.Text == TextResource.Print).ToList();
            foreach (var button in buttons)
                phone.Tap(button);
            Assert.Contains("[device] share ", phone.Output);
            // The shared file is named prescription.pdf with MIME type application/pdf.
            Assert.Contains("prescription.pdf (application/pdf)", phone.Output);
            Assert.Contains("[device] print Print: document", phone.Output);

            phone.Back();
            phone.Shown<PrescriptionPage>();
            // Leaving the PDF page sets ScreenBrightness back to -1f, Android's value for no
            // override, so the system brightness applies again.
            phone.Until(() => window.Attributes.ScreenBrightness == -1f, "the brightness restored");
        }

        [Fact]
        public void I1_InvestigationsListsStoredConsultsAndTheServersNewOneNormalised()
        {
            if (Isolation.Run(this)) return;
            using var phone = Phone.StartLoggedIn();
            Open<InvestigationsPage>(phone, Section.Investigations);
            // Stored consults are listed in the order 1, 3, 2, not by Id.
            Assert.Equal(new long[] { 1, 3, 2 }, ((List<InvestigationConsult>)phone.Get("Investigations")).Select(c => c.Id));

            // Both new tests arrive in consult 4 from NewConsult, dated yesterday.
            lock (phone.Store)
                phone.Store.Investigations.Add(NewConsult(new JsonObject
                {
                    ["Id"] = 6, ["InvestigationId"] = 101, ["Name"] = "Glicemie", ["Value"] = "110,5 mg/dL", ["ResultDate"] = DateTime.Now.AddDays(-1), ["ParameterValues"] = new JsonArray()
                }, new JsonObject
                {
                    ["Id"] = 7, ["InvestigationId"] = 300, ["Name"] = "Antigen COVID", ["Value"] = " Negativ ", ["ResultDate"] = DateTime.Now.AddDays(-1), ["ParameterValues"] = new JsonArray()
                }));
            phone.Execute("RefreshCommand");
            phone.Until(() => !(bool)Phone.Get(phone.Page.BindingContext, "IsRefreshing"), "the refresh");
            // After the refresh the new consult 4 heads the list.
            var consult = ((List<InvestigationConsult>)phone.Get("Investigations"))[0];
            Assert.Equal(4, consult.Id);
            var glucose = consult.Investigations.Single(i => i.Id == 6);
            // "110,5 mg/dL" parses with a comma decimal to 110.5, the rest " mg/dL" (leading space
            // kept) becomes the unit, and against the previous 92 the higher value gives Trend
            // -45.
            Assert.Equal((110.5f, 92f, " mg/dL", -45), (glucose.ParsedValue, glucose.PreviousParsedValue, glucose.MeasurementUnit, glucose.Trend));
            var antigen = consult.Investigations.Single(i => i.Id == 7);
            // " Negativ " is trimmed and lower-cased, parses to 0, and gets the Positive/Negative
            // pair as its unit.
            Assert.Equal(("negativ", 0f, $"{TextResource.Positive}/{TextResource.Negative}"), (antigen.Value, antigen.ParsedValue, antigen.MeasurementUnit));
        }

        [Fact]
        public void I2_ConsultShowsItsTestsAndParameterTrends()
        {
            if (Isolation.Run(this)) return;
            using var phone = Phone.StartAtHome();
            // The consult is put on the server before logging in, so it is already there when the
            // section first loads.
            lock (phone.Store)
                phone.Store.Investigations.Add(NewConsult(new JsonObject
                {
                    ["Id"] = 6, ["InvestigationId"] = 100, ["Name"] = "Hemoleucograma completa", ["HasParamaters"] = true, ["ResultDate"] = DateTime.Now.AddDays(-1),
                    ["ParameterValues"] = new JsonArray(
                        new JsonObject { ["Id"] = 8, ["InvestigationParameterId"] = 1001, ["Name"] = "Hemoglobina", ["Value"] = "12.9", ["MeasurementUnit"] = "g/dL", ["NormalValue"] = "12 - 16", ["ResultDate"] = DateTime.Now.AddDays(-1) },
                        new JsonObject { ["Id"] = 9, ["InvestigationParameterId"] = 1002, ["Name"] = "Leucocite", ["Value"] = "12.0", ["MeasurementUnit"] = "mii/uL", ["NormalValue"] = "4 - 10", ["ResultDate"] = DateTime.Now.AddDays(-1) })
                }, new JsonObject
                {
                    ["Id"] = 7, ["InvestigationId"] = 101, ["Name"] = "Glicemie", ["Value"] = "99", ["MeasurementUnit"] = "mg/dL", ["NormalValue"] = "70 - 110", ["ResultDate"] = DateTime.Now.AddDays(-1), ["ParameterValues"] = new JsonArray()
                }));
            // LogIn is used here because the test started at home without a session.
            phone.LogIn(Phone.User, Phone.Password);
            phone.Shown<Views.MainPage>();
            Open<InvestigationsPage>(phone, Section.Investigations);
            phone.Tap(phone.All<ViewCell>(phone.All<ListView>().Single())[0].View);

            phone.Shown<InvestigationPage>();
            var tests = phone.All<ViewCell>(phone.All<ListView>().Single()).Select(c => c.View).ToList();
            // A test with parameters uses the parameters item view; one without uses the plain
            // detail view, which shows its value ("99").
            Assert.IsType<InvestigationParametersDetailItemView>(tests[0]);
            Assert.IsType<InvestigationDetailItemView>(tests[1]);
            Assert.Contains("99", phone.All<Label>(tests[1]).Select(l => l.Text));
            var parameters = phone.All<ParameterValueItemView>(tests[0]).Select(p => phone.All<Label>(p)).ToList();
            phone.Device.RunOnMain(() =>
            {
                Assert.Equal(new[] { "Hemoglobina", "Leucocite" }, parameters.Select(labels => labels[0].Text));
                // The arrow turns down for a value lower than the last one (13.8) and up for a higher one (11.2).
                var arrow = (string)Application.Current.Resources["TrendArrowIcon"];
                // Hemoglobin 12.9 is below 13.8, so its arrow is rotated 45; leukocytes 12.0 is
                // above 11.2, so the rotation is -45.
                Assert.Equal(new[] { 45d, -45d }, parameters.Select(labels => labels.Single(l => l.Text == arrow).Rotation));
            });
        }

        /// <summary>A consult of yesterday at the Cluj laboratory with the given tests, as the server holds it.</summary>
        static JsonObject NewConsult(params JsonObject[] investigations) => new JsonObject
        {
            ["Id"] = 4, ["PatientId"] = 1, ["LabName"] = "Laborator Central Cluj", ["Date"] = DateTime.Now.AddDays(-1), ["ConsultationType"] = 4,
            ["MedicalUnit"] = "Clinica Sanatatea Cluj", ["RegistryNumber"] = 1200, ["Investigations"] = new JsonArray(investigations)
        };

        /// <summary>Home → the section's tile → its page, once its list has loaded.</summary>
        static void Open<TPage>(Phone phone, Section section) where TPage : Page
        {
            // The section number is passed as an int, the type NavigateToSectionCommand is given
            // in every test.
            phone.Execute("NavigateToSectionCommand", (int)section);
            phone.Shown<TPage>();
            // Returning only after IsRefreshing is false lets callers read the list at once; the
            // message names the section if the wait fails.
            phone.Until(() => !(bool)Phone.Get(phone.Page.BindingContext, "IsRefreshing"), $"the {section} loaded");
        }
    }
}
