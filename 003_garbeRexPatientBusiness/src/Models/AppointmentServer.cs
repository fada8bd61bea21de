/*
 * Flat appointment shape with no change notification, carrying the same core fields as Appointment
 * plus physician name, medical unit name and speciality Id; it declares its own Id rather than
 * inheriting one from BaseModel.
 */
using System;

namespace garbeRex.Patient.Business.Models
{
    public class AppointmentServer
    {
        public long Id { get; set; }
        public string ConsultReason { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Observations { get; set; }
        public string PhoneNo { get; set; }
        public DateTime From { get; set; }
        public DateTime To { get; set; }
        public long PatientId { get; set; }
        public long PhysicianId { get; set; }
        public long OfficeId { get; set; }
        public long SubOfficeId { get; set; }
        public string PhysicianName { get; set; }
        public string MedicalUnitName { get; set; }
        public int SpecialityId { get; set; }
        public bool InOffice { get; set; }

        public int Status { get; set; }

    }
}
