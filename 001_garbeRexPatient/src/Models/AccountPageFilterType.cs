/*
 * Kind of location list used on the account page: country, county or locality.
 */
namespace garbeRex.Patient.Models
{
    public enum AccountPageFilterType
    {
        Country,
        County,
        Locality
    }
}
