using System.Collections.Generic;

namespace garbeRex.Patient.Business.Models
{
    /// <summary>
    /// A physician as the server lists it, with the office, contact details, distance from the
    /// patient and the free slots offered for booking.
    /// </summary>
    public class Physician : BaseModel
    {
        public long OfficeId { get; set; }
        public long SubofficeId { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Salutation { get; set; }
        public string PhoneNo { get; set; }
        public string Address { get; set; }
        public string AdressLine { get; set; }
        public string AdressLine2 { get; set; }
        public string AdressCity { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public double DistanceInMeters { get; set; }
        public string MedicalUnitName { get; set; }
        public string Speciality { get; set; }

        /// <summary>
        /// Higher values are listed first among the favourite physicians.
        /// </summary>
        public int Priority { get; set; }

        /// <summary>
        /// Free slots offered for booking; each is an appointment with From, To and the office.
        /// </summary>
        public List<Appointment> Appointments { get; set; }

        /// <summary>
        /// Last name first, as the server writes physician names, e.g. "Popescu Ion".
        /// </summary>
        public string FullName => $"{LastName} {FirstName}";

        public double DistanceInKm => DistanceInMeters / 1000;
    }
}
