/*
 * Named value entry that adds a CountyId to ValueNameModel.
 */
namespace garbeRex.Patient.Business.Models
{
    public class City : ValueNameModel
    {
        public int CountyId { get; set; }

    }
}
