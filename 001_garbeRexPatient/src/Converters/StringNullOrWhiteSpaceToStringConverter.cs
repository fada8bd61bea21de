using System;
using System.Globalization;
using Xamarin.Forms;

namespace garbeRex.Patient.Converters
{
    /// <summary>
    /// Gives an empty string when the text is missing, otherwise the parameter followed by the
    /// trimmed text, e.g. " - " and "Bl. 4" give " - Bl. 4".
    /// </summary>
    public class StringNullOrWhiteSpaceToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var text = value as string;
            if (string.IsNullOrWhiteSpace(text))
            {
                return string.Empty;
            }

            return $"{parameter}{text.Trim()}";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
