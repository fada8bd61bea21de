/*
 * One-way converter that chooses between two colours set on the instance, depending on a bound
 * bool.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace garbeRex.Patient.Converters
{
    /// <summary>
    /// Gives TrueColor for true and FalseColor otherwise.
    /// </summary>
    public class BoolToColorConverter : IValueConverter
    {
        public Color TrueColor { get; set; }

        public Color FalseColor { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The pattern `is true` matches only a boxed true, so null, false or a non-bool value
            // all give FalseColor.
            return value is true ? TrueColor : FalseColor;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
