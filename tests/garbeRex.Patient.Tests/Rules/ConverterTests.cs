/*
 * Calls value converters directly with explicit target types and cultures, and compares their
 * output with the colour, visibility or text that a card should show. Most cases need no running
 * app. The dose-slot test starts the phone because its converter's colour comes from application
 * resources, and it runs its checks on the main thread.
 */
using System.Globalization;
using garbeRex.Patient.Business.Models.Prescription;
using garbeRex.Patient.Converters;
using garbeRex.Patient.Sections.Prescriptions.Converters;
using garbeRex.Patient.Sections.Prescriptions.Helpers;
using Xamarin.Forms;
using Xunit;

namespace garbeRex.Patient.Tests.Rules
{
    /// <summary>
    /// The converters that carry a rule of what a card shows: an appointment's colour and video call
    /// button by status (A1), a drug's days-left colour and dose slots (P1/P2), the physician card's
    /// initials (A3).
    /// </summary>
    public class ConverterTests
    {
        /// <summary>
        /// Each status gets a distinct colour, so an equal result identifies which branch the
        /// converter took.
        /// </summary>
        static readonly Color Confirmed = Color.Purple, Requested = Color.Blue, Rejected = Color.Coral, NotUploaded = Color.Gray;

        /// <summary>
        /// Status 0 and null both fall back to `NotUploaded`, and only status 1 makes the call
        /// button visible.
        /// </summary>
        [Theory]
        [InlineData(1, "Confirmed", true)]
        [InlineData(2, "Requested", false)]
        [InlineData(3, "Rejected", false)]
        [InlineData(0, "NotUploaded", false)]
        [InlineData(null, "NotUploaded", false)]
        public void AppointmentStatus_GivesItsColourAndTheCallButton(object status, string colour, bool visible)
        {
            var toColor = new AppointmentStatusToColorConverter { ConfirmedColor = Confirmed, RequestedColor = Requested, RejectedColor = Rejected, NotUploadedColor = NotUploaded };
            var expected = colour switch { "Confirmed" => Confirmed, "Requested" => Requested, "Rejected" => Rejected, _ => NotUploaded };

            Assert.Equal(expected, toColor.Convert(status, typeof(Color), null, CultureInfo.InvariantCulture));
            Assert.Equal(visible, new AppointmentStatusToVisibleConverter().Convert(status, typeof(bool), null, CultureInfo.InvariantCulture));
        }

        [Theory]
        [InlineData(10, 0, "Red")]
        [InlineData(10, 2, "Orange")]
        [InlineData(10, 3, "Green")]
        public void DrugDaysLeft_GiveItsColour(int treatmentDays, int daysLeft, string colour)
        {
            var drug = new PrescriptionDrug { NoDaysTreatment = treatmentDays, DaysRemaining = daysLeft };

            var result = new PrescriptionDrugDaysToColorConverter().Convert(drug, typeof(Color), null, CultureInfo.InvariantCulture);

            // The colour name is looked up by reflection as a static field of `Color`, so "Red"
            // compares against `Color.Red`.
            Assert.Equal(typeof(Color).GetField(colour).GetValue(null), result);
        }

        /// <summary>
        /// The slots read the app's colours, so this one runs in the started app.
        /// </summary>
        [Fact]
        public void DrugDose_MarksItsSlotsOfTheDay()
        {
            if (Isolation.Run(this)) return;
            using var phone = Phone.Start();
            phone.Shown<Views.HelpPage>();
            // A null or blank dose marks no slot. One a day marks the morning, two mark morning
            // and evening, and three mark all slots. The padded upper-case case shows that spaces
            // and letter case are ignored.
            var cases = new (string Dose, string Morning, string Noon, string Evening)[]
            {
                (null, "-", "-", "-"),
                ("  ", "-", "-", "-"),
                ("1x1/zi", "x", "-", "-"),
                (" 2X1/ZI ", "x", "-", "x"),
                ("3x1/zi", "x", "x", "x")
            };

            phone.Device.RunOnMain(() =>
            {
                var converter = new PrescriptionDrugDoseToColorConverter();
                var marked = (Color)Application.Current.Resources["GreenAccentColor"];
                // `Slot` turns the converter's colour into "x" when it equals the
                // `GreenAccentColor` resource and "-" otherwise, so each case compares as one
                // tuple.
                string Slot(string dose, string interval) =>
                    (Color)converter.Convert(dose, typeof(Color), interval, CultureInfo.InvariantCulture) == marked ? "x" : "-";
                foreach (var c in cases)
                    Assert.Equal(c, (c.Dose, Slot(c.Dose, DayInterval.Morning), Slot(c.Dose, DayInterval.Noon), Slot(c.Dose, DayInterval.Evening)));
            });
        }

        [Theory]
        [InlineData("  ion", "I")]
        [InlineData(null, "")]
        public void PhysicianInitial_IsTheFirstLetterInCapitals(string text, string expected)
        {
            // Leading spaces are skipped and the letter is upper-cased under the ro-RO culture,
            // while null yields an empty string.
            Assert.Equal(expected, new FirstLetterConverter().Convert(text, typeof(string), null, new CultureInfo("ro-RO")));
        }
    }
}
