/*
 * Reads every physician row from the database and turns each one into a Physician model with
 * DbPhysicianToPhysician.Map, keeping the order of the query.
 */
using garbeRex.Patient.Business.Mappers;
using garbeRex.Patient.Business.Models;
using garbeRex.Patient.Data;
using garbeRex.Patient.Data.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace garbeRex.Patient.Business.Repositories
{
    public abstract class PhysicianRepository : BaseRepository
    {

        public static async Task<List<Physician>> GetAllAsync()
        {
            // Loads the whole table in one query; with no rows the method returns an empty list.
            var dbPhysicians = await DatabaseConnection.Table<DbPhysician>().ToListAsync();

            var physicians = new List<Physician>();
            foreach (var dbPhysician in dbPhysicians)
            {
                var physician = DbPhysicianToPhysician.Map(dbPhysician);


                physicians.Add(physician);

            }

            return physicians;

        }

    }
}
