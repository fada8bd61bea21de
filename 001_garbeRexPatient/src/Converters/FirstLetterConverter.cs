using System;
using System.Globalization;
using Xamarin.Forms;

namespace garbeRex.Patient.Converters
{
    /// <summary>
    /// Gives the first letter of a name, for initials; an empty or missing name gives an empty
    /// string.
    /// </summary>
    public class FirstLetterConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var text = (value as string)?.Trim();
            return string.IsNullOrEmpty(text) ? string.Empty : text.Substring(0, 1).ToUpper(culture);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
