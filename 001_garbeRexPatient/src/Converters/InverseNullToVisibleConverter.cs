using System;
using System.Globalization;
using Xamarin.Forms;

namespace garbeRex.Patient.Converters
{
    /// <summary>
    /// Visible when the bound value is null: the placeholder shown while NullToVisibleConverter hides
    /// the real content.
    /// </summary>
    public class InverseNullToVisibleConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value == null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
