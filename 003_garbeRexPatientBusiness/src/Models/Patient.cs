/*
 * Patient profile with contact details, address fields and a photo. Its local Id is an int while
 * ServerId is a long, and country, county and city are referenced by Id rather than held as
 * objects.
 */
namespace garbeRex.Patient.Business.Models
{
    public class Patient
    {
        public int Id { get; set; }
        public long ServerId { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Username { get; set; }
        public string PhoneNumber { get; set; }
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

        public Patient()
        {

        }
    }
}
