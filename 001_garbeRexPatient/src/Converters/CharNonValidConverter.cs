/*
 * Keeps only letters, spaces, hyphens, dots and apostrophes of a bound string, in both directions,
 * so text typed into a bound field is filtered before it reaches the source as well as when shown.
 */
using System;
using System.Globalization;
using System.Linq;
using Xamarin.Forms;

namespace garbeRex.Patient.Converters
{
    /// <summary>
    /// Drops the characters that are not valid in a name: anything but letters, spaces, '-', '.'
    /// and '\''.
    /// </summary>
    public class CharNonValidConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return RemoveNonValid(value as string);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return RemoveNonValid(value as string);
        }

        private static string RemoveNonValid(string text)
        {
            if (text == null)
                return null;

            // char.IsLetter also accepts accented and other-script letters, while digits are
            // dropped, so "O'Neil 3rd" gives "O'Neil rd".
            return new string(text.Where(c => char.IsLetter(c) || c == ' ' || c == '-' || c == '.' || c == '\'').ToArray());
        }
    }
}
