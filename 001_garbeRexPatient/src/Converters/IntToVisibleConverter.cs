using System;
using System.Globalization;
using Xamarin.Forms;

namespace garbeRex.Patient.Converters
{
    /// <summary>
    /// Visible for a count above zero, so an empty counter badge is hidden.
    /// </summary>
    public class IntToVisibleConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is int count && count > 0;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
