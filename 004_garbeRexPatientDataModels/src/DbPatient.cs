using SQLite;

namespace garbeRex.Patient.Data.Models
{
    /// <summary>
    /// Patient accounts used on this device; ServerId holds the remote identity.
    /// </summary>
    [Table("Patients")]
    public class DbPatient
    {
        /// <summary>
        /// Int key, matching the int Id of the business Patient model.
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }

        public long ServerId { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public string Username { get; set; }

        public string PhoneNo { get; set; }

        public string Email { get; set; }

        public long CountryId { get; set; }

        public long CountyId { get; set; }

        public long CityId { get; set; }

        public string Street { get; set; }

        public string StreetNo { get; set; }

        public string Block { get; set; }

        public string Stair { get; set; }

        public string Appartment { get; set; }

        public string Photo { get; set; }
    }
}
