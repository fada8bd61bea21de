namespace garbeRex.Patient.Business.Models
{
    /// <summary>
    /// The patient as the server sends it. The location ids are nullable, so a missing value can be
    /// told apart from zero.
    /// </summary>
    public class PatientServer
    {
        public long Id { get; set; }
        public string PhoneNumber { get; set; }
        public string Email { get; set; }
        public long? CountryId { get; set; }
        public long? CountyId { get; set; }
        public long? CityId { get; set; }
        public string Street { get; set; }
        public string StreetNo { get; set; }
        public string Block { get; set; }
        public string Stair { get; set; }
        public string Appartment { get; set; }
        public string Photo { get; set; }
    }
}
