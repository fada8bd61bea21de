/*
 * Maps a prescription dose string and a day-interval converter parameter to a highlight color: the
 * accent green when the dose covers that interval, otherwise the faded green, both read from
 * application resources.
 */
namespace garbeRex.Patient.Sections.Prescriptions.Converters
{
    using System;
    using System.Globalization;
    using Xamarin.Forms;

    using garbeRex.Patient.Sections.Prescriptions.Helpers;

    public class PrescriptionDrugDoseToColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            Color defaultValue = (Color)Application.Current.Resources["GreenColorFade"];
            Color greenAccentColor = (Color)Application.Current.Resources["GreenAccentColor"];

            if (value == null)
            {
                return defaultValue;
            }

            // Lowercasing and trimming make " 2X1/ZI " match "2x1/zi".
            var doseText = value.ToString().ToLowerInvariant().Trim();
            if (string.IsNullOrWhiteSpace(doseText))
            {
                return defaultValue;
            }

            // Once a day lights only the Morning cell, twice a day lights Morning and Evening, and
            // three times lights every interval, whatever the parameter.
            if (doseText == "1x1/zi" && parameter.ToString() == DayInterval.Morning)
            {
                return greenAccentColor;
            }

            if (doseText == "2x1/zi")
            {
                if (parameter.ToString() == DayInterval.Morning || parameter.ToString() == DayInterval.Evening)
                {
                    return greenAccentColor;
                }
            }

            if (doseText == "3x1/zi")
            {
                return greenAccentColor;
            }

            // Unrecognized doses, such as "1x2/zi", fall back to the faded color.
            return defaultValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
