using System;
using garbeRex.Patient.Business.Models;
using garbeRex.Patient.Sections.Appointments.Interfaces;

namespace garbeRex.Patient.Sections.Appointments.Models
{
    /// <summary>
    /// One row of the appointments list: either an appointment or a past video call is set, with
    /// Date taken from the one that is.
    /// </summary>
    public class MainListItem : IMainListItem
    {
        public Appointment Appointment { get; set; }
        public VideoCall VideoCall { get; set; }
        public DateTime Date { get; set; }

        /// <summary>
        /// Kept on the appointment, whose IsExpanded the card's triggers follow; only appointment
        /// rows expand.
        /// </summary>
        public bool IsExpanded
        {
            get { return Appointment.IsExpanded; }
            set { Appointment.IsExpanded = value; }
        }
    }
}
