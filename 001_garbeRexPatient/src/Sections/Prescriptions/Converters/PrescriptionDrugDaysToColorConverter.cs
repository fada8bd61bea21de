/*
 * Picks a status color for a prescription drug from how much of its treatment is left: gray when
 * the value is not a PrescriptionDrug, red at zero days left, orange below 30% of the treatment
 * length, otherwise green.
 */
using System;
using System.Globalization;
using garbeRex.Patient.Business.Models.Prescription;
using Xamarin.Forms;

namespace garbeRex.Patient.Sections.Prescriptions.Converters
{
    public class PrescriptionDrugDaysToColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is PrescriptionDrug prescriptionDrug)
            {
                var prescriptionDuration = prescriptionDrug.NoDaysTreatment;
                var days = prescriptionDrug.DaysRemaining;

                if (days == 0)
                    return Color.Red;
                // For example, 2 days left of 10 gives 0.2, so orange; 5 of 10 gives 0.5, so
                // green.
                if (days / (float) prescriptionDuration < 0.3)
                    return Color.Orange;

                return Color.Green;
            }

            return Color.Gray;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => null;
    }
}
