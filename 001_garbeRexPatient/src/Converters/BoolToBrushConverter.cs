using System;
using System.Globalization;
using Xamarin.Forms;

namespace garbeRex.Patient.Converters
{
    /// <summary>
    /// Gives a brush of TrueColor for true and of FalseColor otherwise, for Background properties.
    /// </summary>
    public class BoolToBrushConverter : IValueConverter
    {
        public Color TrueColor { get; set; }

        public Color FalseColor { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return new SolidColorBrush(value is true ? TrueColor : FalseColor);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
