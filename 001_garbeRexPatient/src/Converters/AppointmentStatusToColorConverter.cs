/*
 * Maps a bound appointment status to one of four colours that are set on the converter instance. A
 * NoShow appointment shares the rejected colour. The binding is one-way only, because ConvertBack
 * throws.
 */
using System;
using System.Globalization;
using garbeRex.Patient.Business.Models;
using Xamarin.Forms;

namespace garbeRex.Patient.Converters
{
    /// <summary>
    /// Colours an appointment by its status (Appointment.Status holds the AppointmentStatus
    /// value); an unconfirmed one, not yet taken by the server, gets NotUploadedColor.
    /// </summary>
    public class AppointmentStatusToColorConverter : IValueConverter
    {
        public Color ConfirmedColor { get; set; }

        public Color RequestedColor { get; set; }

        public Color RejectedColor { get; set; }

        public Color NotUploadedColor { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Any value that is not a boxed int, including null, becomes Unconfirmed and so
            // reaches the default branch. An int that matches no named case also ends there: for
            // example, a status missing from the cases below returns NotUploadedColor.
            switch (value is int status ? (AppointmentStatus)status : AppointmentStatus.Unconfirmed)
            {
                case AppointmentStatus.Confirmed:
                    return ConfirmedColor;
                case AppointmentStatus.Requested:
                    return RequestedColor;
                case AppointmentStatus.Rejected:
                case AppointmentStatus.NoShow:
                    return RejectedColor;
                default:
                    return NotUploadedColor;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
