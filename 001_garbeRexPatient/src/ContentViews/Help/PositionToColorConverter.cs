/*
 * Chooses a background color for an item from its position: the bound value and the converter
 * parameter are both parsed as integers. When they match, the position selects one of five light
 * colors from the application resources; otherwise the fade color is returned.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace garbeRex.Patient.ContentViews.Help
{
    public class PositionToColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Both value and parameter need non-null integer text, or ToString or int.Parse
            // throws.
            var position = int.Parse(value.ToString());
            var current = int.Parse(parameter.ToString());

            if (position != current)
            {
                return (Color)Application.Current.Resources["FadeBackgroundColor"];
            }

            switch (position)
            {
                case 0:
                    return (Color)Application.Current.Resources["TurquoiseColorLight"];
                case 1:
                    return (Color)Application.Current.Resources["GreenColorLight"];
                case 2:
                    return (Color)Application.Current.Resources["YellowColorLight"];
                case 3:
                    return (Color)Application.Current.Resources["PurpleColorLight"];
                case 4:
                    return (Color)Application.Current.Resources["BlueColorLight"];
                // A matching position outside 0 to 4 returns null instead of a color.
                default:
                    return null;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Color.Default;
        }
    }
}
