/*
 * Converts rows of the DbPatient table to and from Models.Patient objects through static async
 * methods that all use the inherited DatabaseConnection. Reads copy each column field by field,
 * renaming PhoneNo to PhoneNumber. SaveAsync inserts a new row and writes its Id back to the
 * model. UpdateAsync then finds that stored row by Id and overwrites its other columns.
 */
using garbeRex.Patient.Data;
using garbeRex.Patient.Data.Models;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace garbeRex.Patient.Business.Repositories
{
    /// <summary>
    /// Abstract with only static members, so callers use it through the class name;
    /// DatabaseConnection comes from BaseDatabase.
    /// </summary>
    public abstract class PatientsRepository :  BaseDatabase
    {
        /// <summary>
        /// Counts every patient row; the query task is returned directly because nothing runs after
        /// it.
        /// </summary>
        public static Task<int> CountAsync() =>
           DatabaseConnection.Table<DbPatient>().CountAsync();

        public static async Task<List<Models.Patient>> GetAllAsync()
        {
            // Loads the whole table in one query; an empty table gives an empty list, not null.
            var dbPatients = await DatabaseConnection.Table<DbPatient>().ToListAsync();


            var modelsPatients = new List<Models.Patient>();
            foreach (var dbPatient in dbPatients)
            {
                Models.Patient model = new Models.Patient();

                model.Id = dbPatient.Id;
                model.FirstName = dbPatient.FirstName;
                model.LastName = dbPatient.LastName;
                model.Username = dbPatient.Username;
                // The column is PhoneNo in the database but PhoneNumber on the model, and every
                // mapping in this class applies the same rename.
                model.PhoneNumber = dbPatient.PhoneNo;
                model.Email = dbPatient.Email;
                model.CountryId = dbPatient.CountryId;
                model.CountyId = dbPatient.CountyId;
                model.CityId = dbPatient.CityId;
                model.Street = dbPatient.Street;
                model.StreetNo = dbPatient.StreetNo;
                model.Block = dbPatient.Block;
                model.Stair = dbPatient.Stair;
                model.Appartment = dbPatient.Appartment;
                model.ServerId = dbPatient.ServerId;
                model.Photo = dbPatient.Photo;


                modelsPatients.Add(model);
            }

            return modelsPatients;

        }

        public static async Task<Models.Patient> GetByServerIdAsync(long serverId)
        {
            // FirstOrDefaultAsync yields null when no row has this ServerId; if several rows
            // match, only one is returned.
            var dbPatient = await DatabaseConnection.Table<DbPatient>().FirstOrDefaultAsync(e => e.ServerId == serverId);

            if (dbPatient == null)
                return null;


            // Same copy as GetAllAsync; a column added to one mapping must also be added to
            // GetAllAsync, GetAsync, SaveAsync and UpdateAsync.
            return new Models.Patient
            {
                Id = dbPatient.Id,
                FirstName = dbPatient.FirstName,
                LastName = dbPatient.LastName,
                Username = dbPatient.Username,
                PhoneNumber = dbPatient.PhoneNo,
                Email = dbPatient.Email,
                CountryId = dbPatient.CountryId,
                CountyId = dbPatient.CountyId,
                CityId = dbPatient.CityId,
                Street = dbPatient.Street,
                StreetNo = dbPatient.StreetNo,
                Block = dbPatient.Block,
                Stair = dbPatient.Stair,
                Appartment= dbPatient.Appartment,
                ServerId = dbPatient.ServerId,
                Photo = dbPatient.Photo,
                


            };
        }

        public static async Task<Models.Patient> GetAsync(string username)
        {



            // Matches on Username equality; when no row matches, the null result goes straight
            // back to the caller.
            var dbPatient = await DatabaseConnection.Table<DbPatient>().FirstOrDefaultAsync(e => e.Username == username);

            if (dbPatient == null)
            {
                return null;
            }


            return new Models.Patient
            {
                Id = dbPatient.Id,
                FirstName = dbPatient.FirstName,
                LastName = dbPatient.LastName,
                Username = dbPatient.Username,
                PhoneNumber = dbPatient.PhoneNo,
                Email = dbPatient.Email,
                CountryId = dbPatient.CountryId,
                CountyId = dbPatient.CountyId,
                CityId = dbPatient.CityId,
                Street = dbPatient.Street,
                StreetNo = dbPatient.StreetNo,
                Block = dbPatient.Block,
                Stair = dbPatient.Stair,
                Appartment = dbPatient.Appartment,
                ServerId = dbPatient.ServerId,
                Photo = dbPatient.Photo,



            };
        }

        /// <summary>
        /// Inserts a new row without looking for an existing one; a stored patient is changed
        /// through UpdateAsync instead.
        /// </summary>
        public static async Task<bool> SaveAsync(Models.Patient patient)
        {
            // patient.Id is not copied, so the row's key comes from the insert rather than from
            // the model.
            var dbPatient = new DbPatient
            {

                FirstName = patient.FirstName,
                LastName = patient.LastName,
                Username = patient.Username,
                PhoneNo = patient.PhoneNumber,
                Email = patient.Email,
                CountryId = patient.CountryId,
                CountyId = patient.CountyId,
                CityId = patient.CityId,
                Street = patient.Street,
                StreetNo = patient.StreetNo,
                Block = patient.Block,
                Stair = patient.Stair,
                Appartment = patient.Appartment,
                ServerId = patient.ServerId,
                Photo = patient.Photo,

            };
            var saveResult = await DatabaseConnection.InsertAsync(dbPatient);
            // Copies back the Id left on dbPatient after the insert, so this model can later be
            // passed to UpdateAsync, which looks rows up by Id.
            patient.Id = dbPatient.Id;

            // The insert reports how many rows were added: 1 gives true, 0 gives false.
            return saveResult > 0;
        }

        public static async Task<bool> UpdateAsync(Models.Patient patient)
        {
            // A model whose Id matches no stored row, such as one never saved, makes this return
            // false.
            var dbPatient = await DatabaseConnection.Table<DbPatient>().FirstOrDefaultAsync(p => p.Id == patient.Id);
            if (dbPatient == null)
                return false;

            // Every mapped column except Id is overwritten, so null fields on the model replace
            // the stored values.
            dbPatient.FirstName = patient.FirstName;
            dbPatient.LastName = patient.LastName;
            dbPatient.Username = patient.Username;
            dbPatient.PhoneNo = patient.PhoneNumber;
            dbPatient.Email = patient.Email;
            dbPatient.CountryId = patient.CountryId;
            dbPatient.CountyId = patient.CountyId;
            dbPatient.CityId = patient.CityId;
            dbPatient.Street = patient.Street;
            dbPatient.StreetNo = patient.StreetNo;
            dbPatient.Block = patient.Block;
            dbPatient.Stair = patient.Stair;
            dbPatient.Appartment = patient.Appartment;
            dbPatient.ServerId = patient.ServerId;
            dbPatient.Photo = patient.Photo;

            var saveResult = await DatabaseConnection.UpdateAsync(dbPatient);
            return saveResult > 0;
        }
    }
}
