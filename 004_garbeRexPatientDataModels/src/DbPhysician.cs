using SQLite;

namespace garbeRex.Patient.Data.Models
{
    /// <summary>
    /// Physicians referenced by appointments, messages and video calls through PhysicianId.
    /// </summary>
    [Table("Physicians")]
    public class DbPhysician
    {
        /// <summary>
        /// The server's physician id, supplied by the caller; inserting a duplicate fails.
        /// </summary>
        [PrimaryKey]
        public long Id { get; set; }

        public long OfficeId { get; set; }

        public long SubOfficeId { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public string PhoneNo { get; set; }

        public string Address { get; set; }

        public double Latitude { get; set; }

        public double Longitude { get; set; }

        public double DistanceInKm { get; set; }

        public string MedicalUnitName { get; set; }
    }
}
