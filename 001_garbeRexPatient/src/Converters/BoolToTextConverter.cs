/*
 * One-way converter that chooses between two strings set on the instance, depending on a bound
 * bool.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace garbeRex.Patient.Converters
{
    /// <summary>
    /// Gives TrueText for true and FalseText otherwise.
    /// </summary>
    public class BoolToTextConverter : IValueConverter
    {
        public string TrueText { get; set; }

        public string FalseText { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Null, a non-bool value or false all give FalseText, which stays null unless it is
            // set.
            return value is true ? TrueText : FalseText;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
