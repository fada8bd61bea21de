/*
 * Named value entry adding no members to ValueNameModel.
 */
namespace garbeRex.Patient.Business.Models
{
    public class County : ValueNameModel
    {
        public County()
        {
        }
    }
}
