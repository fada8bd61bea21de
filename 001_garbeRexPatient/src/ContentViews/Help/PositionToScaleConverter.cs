/*
 * Shrinks an item to 0.8 scale unless its bound position, parsed as an integer, equals the integer
 * in the converter parameter, when it returns 1; for example value 2 with parameter 3 gives 0.8.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace garbeRex.Patient.ContentViews.Help
{
    public class PositionToScaleConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var position = int.Parse(value.ToString());
            var current = int.Parse(parameter.ToString());
            if (position != current)
            {
                return 0.8;
            }
            return 1;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
