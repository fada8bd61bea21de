/*
 * Turns a bound appointment status into a bool for visibility bindings. The binding is one-way
 * only.
 */
using System;
using System.Globalization;
using garbeRex.Patient.Business.Models;
using Xamarin.Forms;

namespace garbeRex.Patient.Converters
{
    /// <summary>
    /// Visible only for a confirmed appointment (Appointment.Status holds the AppointmentStatus
    /// value).
    /// </summary>
    public class AppointmentStatusToVisibleConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null or non-int value yields false, so the element stays hidden while the status
            // is missing.
            return value is int status && status == (int)AppointmentStatus.Confirmed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
