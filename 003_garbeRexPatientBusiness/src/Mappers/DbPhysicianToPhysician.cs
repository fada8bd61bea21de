/*
 * Extension method that copies a stored DbPhysician into the business Physician model field by
 * field. The one conversion is distance, which is kept in kilometres in storage and exposed in
 * metres, so 2 km becomes 2000. PhysicianToDbPhysician is the inverse, and any new field must be
 * added there too.
 */
using garbeRex.Patient.Data.Models;
using garbeRex.Patient.Business.Models;

namespace garbeRex.Patient.Business.Mappers
{
    internal static class DbPhysicianToPhysician
    {
        internal static Physician Map(this DbPhysician dbPhysician)
        {
            return new Physician()
            {
                Id = dbPhysician.Id,
                OfficeId = dbPhysician.OfficeId,
                SubofficeId = dbPhysician.SubOfficeId,
                FirstName = dbPhysician.FirstName,
                LastName = dbPhysician.LastName,
                PhoneNo = dbPhysician.PhoneNo,
                Address = dbPhysician.Address,
                Latitude = dbPhysician.Latitude,
                Longitude = dbPhysician.Longitude,
                DistanceInMeters = dbPhysician.DistanceInKm * 1000,
                MedicalUnitName = dbPhysician.MedicalUnitName
            };
        }
    }
}
