/*
 * Extension method that copies a business Physician into a DbPhysician for storage, the inverse of
 * DbPhysicianToPhysician. Every field is copied as is except distance, which is divided by 1000 to
 * go from metres back to kilometres, so 3000 becomes 3.
 */
using garbeRex.Patient.Business.Models;
using garbeRex.Patient.Data.Models;

namespace garbeRex.Patient.Business.Mappers
{
    internal static class PhysicianToDbPhysician
    {
        internal static DbPhysician Map(this Physician physician)
        {
            return new DbPhysician()
            {
                Id = physician.Id,
                OfficeId = physician.OfficeId,
                SubOfficeId = physician.SubofficeId,
                FirstName = physician.FirstName,
                LastName = physician.LastName,
                Address = physician.Address,
                PhoneNo = physician.PhoneNo,
                Latitude = physician.Latitude,
                Longitude = physician.Longitude,
                DistanceInKm = physician.DistanceInMeters / 1000,
                MedicalUnitName = physician.MedicalUnitName
            };
        }
    }
}
