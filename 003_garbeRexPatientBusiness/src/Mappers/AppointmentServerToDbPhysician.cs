/*
 * Builds a DbPhysician from an appointment record by copying its physician, office and sub-office
 * ids and its medical unit name, and by splitting the single physician-name string into last and
 * first name.
 */
using garbeRex.Patient.Business.Models;
using garbeRex.Patient.Data.Models;
using System.Linq;

namespace garbeRex.Patient.Business.Mappers
{
    internal static class AppointmentServerToDbPhysician
    {
        internal static DbPhysician Map(AppointmentServer appointmentServer)
        {
            DbPhysician dbPhysician = new DbPhysician();

            dbPhysician.Id = appointmentServer.PhysicianId;
            dbPhysician.OfficeId = appointmentServer.OfficeId;
            dbPhysician.SubOfficeId = appointmentServer.SubOfficeId;

            if(!string.IsNullOrWhiteSpace(appointmentServer.PhysicianName))
            {
                string[] physicianNames = appointmentServer.PhysicianName.Split(' ');

                // The name fields need at least two space-separated tokens: "Last First Middle"
                // sets only Last and First, a one-word name sets neither, and a doubled space
                // yields an empty FirstName.
                if(physicianNames.Count() > 1)
                {
                    dbPhysician.LastName = physicianNames[0];
                    dbPhysician.FirstName = physicianNames[1];
                }
            }

            dbPhysician.MedicalUnitName = appointmentServer.MedicalUnitName;

            return dbPhysician;
        }
    }
}
