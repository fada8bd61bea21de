/*
 * One-way converter that chooses between two opacities set on the instance, depending on a bound
 * bool.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace garbeRex.Patient.Converters
{
    /// <summary>
    /// Gives TrueOpacity for true and FalseOpacity otherwise.
    /// </summary>
    public class BoolToOpacityConverter : IValueConverter
    {
        /// <summary>
        /// Both opacities default to 0 until they are set, so an unconfigured instance makes the
        /// element fully transparent.
        /// </summary>
        public double TrueOpacity { get; set; }

        public double FalseOpacity { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is true ? TrueOpacity : FalseOpacity;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
