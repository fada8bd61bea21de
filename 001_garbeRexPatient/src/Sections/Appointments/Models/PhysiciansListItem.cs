using garbeRex.Patient.Business.Models;

namespace garbeRex.Patient.Sections.Appointments.Models
{
    /// <summary>
    /// One row of the physicians page: the physician and up to three of its free slots; a slot
    /// the physician does not offer stays null and its card is hidden.
    /// </summary>
    public class PhysiciansListItem
    {
        public Physician Physician { get; set; }
        public Appointment Appointment1 { get; set; }
        public Appointment Appointment2 { get; set; }
        public Appointment Appointment3 { get; set; }
    }
}
