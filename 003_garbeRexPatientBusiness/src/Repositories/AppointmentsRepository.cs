/*
 * Stores and reads a patient's appointments, and the physicians they point to, in the local
 * database through static methods over the shared DatabaseConnection. Reads return only
 * appointments that start after the current local time, ordered by start, each matched in memory
 * against the full physician table. SaveAsync writes a locally created appointment after inserting
 * or refreshing its physician. UpdateAsync later marks that row uploaded and stores its server id
 * and status. SaveAllAsync merges a server list: it first updates local rows whose status or times
 * changed, then inserts server appointments not yet stored, plus any physicians not yet known.
 */
using garbeRex.Patient.Business.Data;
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
    /// <summary>
    /// The class is abstract and has only static members, so it is used through the class name and
    /// never instantiated.
    /// </summary>
    public abstract class AppointmentsRepository : BaseRepository
    {
        /// <summary>
        /// Rows whose From is at or before DateTime.Now are not counted. The filter uses the local
        /// PatientId column, not PatientServerId.
        /// </summary>
        public static Task<int> CountAsync(int patientId)
        {
            return DatabaseConnection.Table<DbAppointment>().CountAsync(d => d.PatientId == patientId && d.From > DateTime.Now);
        }

        /// <summary>
        /// The id is the local primary key (Appointment.Id), not the server id.
        /// </summary>
        public static Task DeleteAsync(long id)
        {
            return DatabaseConnection.DeleteAsync<DbAppointment>(id);
        }

        public static async Task<List<Appointment>> GetAllAsync(int patientId)
        {
            // The patient filter uses the local PatientId, but the mapped Appointment.PatientId
            // below comes from PatientServerId.
            var dbAppointments = await DatabaseConnection.Table<DbAppointment>().Where(a => a.PatientId == patientId && a.From > DateTime.Now).OrderBy(a => a.From).ToListAsync();
            // Every physician is loaded once, so the loop matches physicians in memory instead of
            // running one query per appointment.
            var dbPhysicians = await DatabaseConnection.Table<DbPhysician>().ToListAsync();

            var appointments = new List<Appointment>();
            foreach (var dbAppointment in dbAppointments)
            {
                var appointment = new Appointment
                {
                    Id = dbAppointment.Id,
                    PatientId = dbAppointment.PatientServerId,
                    ConsultReason = dbAppointment.ConsultReason,
                    Observations = dbAppointment.Observations,
                    From = dbAppointment.From,
                    To = dbAppointment.To,
                    Uploaded = dbAppointment.Uploaded,
                    ServerId = dbAppointment.ServerId,
                    SpecialityName = dbAppointment.Speciality,
                    InOffice = dbAppointment.InOffice,
                    Status = dbAppointment.Status
                };

                // A physician row that is missing (e.g. its insert failed) leaves only the id known.
                var dbPhysician = dbPhysicians.FirstOrDefault(ph => ph.Id == dbAppointment.PhysicianId) ?? new DbPhysician { Id = dbAppointment.PhysicianId };

                // For the placeholder physician only Id is set, so OfficeId and SubOfficeId take
                // their default values.
                appointment.Physician = DbPhysicianToPhysician.Map(dbPhysician);
                appointment.PhysicianId = dbPhysician.Id;
                appointment.OfficeId = dbPhysician.OfficeId;
                appointment.SubOfficeId = dbPhysician.SubOfficeId;

                appointments.Add(appointment);
            }

            return appointments;
        }

        /// <summary>
        /// The mapping is the same as in GetAllAsync, limited to rows with Uploaded false, which
        /// are rows UpdateAsync has not yet marked.
        /// </summary>
        public static async Task<List<Appointment>> GetAllNotUploadedAsync(int patientId)
        {
            var dbAppointments = await DatabaseConnection.Table<DbAppointment>().Where(a => a.PatientId == patientId && a.From > DateTime.Now && a.Uploaded == false).OrderBy(a => a.From).ToListAsync();
            var dbPhysicians = await DatabaseConnection.Table<DbPhysician>().ToListAsync();

            var appointments = new List<Appointment>();
            foreach (var dbAppointment in dbAppointments)
            {
                var appointment = new Appointment
                {
                    Id = dbAppointment.Id,
                    PatientId = dbAppointment.PatientServerId,
                    ConsultReason = dbAppointment.ConsultReason,
                    Observations = dbAppointment.Observations,
                    From = dbAppointment.From,
                    To = dbAppointment.To,
                    Uploaded = dbAppointment.Uploaded,
                    ServerId = dbAppointment.ServerId,
                    SpecialityName = dbAppointment.Speciality,
                    InOffice = dbAppointment.InOffice,
                    Status = dbAppointment.Status
                };

                // A physician row that is missing (e.g. its insert failed) leaves only the id known.
                var dbPhysician = dbPhysicians.FirstOrDefault(ph => ph.Id == dbAppointment.PhysicianId) ?? new DbPhysician { Id = dbAppointment.PhysicianId };

                appointment.Physician = DbPhysicianToPhysician.Map(dbPhysician);
                appointment.PhysicianId = dbPhysician.Id;
                appointment.OfficeId = dbPhysician.OfficeId;
                appointment.SubOfficeId = dbPhysician.SubOfficeId;

                appointments.Add(appointment);
            }

            return appointments;
        }

        public static async Task<Appointment> GetNextAppointmentAsync(int patientId)
        {
            // Only the earliest future row is read, and the result keeps just its start time and
            // the physician's names.
            var dbAppointment = await DatabaseConnection.Table<DbAppointment>().Where(a => a.PatientId == patientId && a.From > DateTime.Now).OrderBy(a => a.From).FirstOrDefaultAsync();

            if (dbAppointment != null)
            {
                var appointment = new Appointment { From = dbAppointment.From };
                // If the physician row is missing, Physician stays unset while From is still
                // returned.
                var physician = await DatabaseConnection.Table<DbPhysician>().FirstOrDefaultAsync(ph => ph.Id == dbAppointment.PhysicianId);
                if (physician != null)
                {
                    appointment.Physician = new Physician { FirstName = physician.FirstName, LastName = physician.LastName };
                }
                return appointment;
            }
            
            // With no future appointment the method returns a non-null appointment with From =
            // DateTime.MinValue, so callers must test that value rather than null.
            return new Appointment { From = DateTime.MinValue };
        }

        public static async Task<bool> SaveAsync(Appointment appointment, Physician physician, int patientId)
        {
            // The physician is upserted by its Id: a new row is inserted, or the stored row's
            // descriptive fields are overwritten.
            var dbPhysician = await DatabaseConnection.Table<DbPhysician>().FirstOrDefaultAsync(ph => ph.Id == physician.Id);
            if (dbPhysician == null)
            {
                dbPhysician = PhysicianToDbPhysician.Map(physician);
                await DatabaseConnection.InsertAsync(dbPhysician);
            }
            else
            {
                dbPhysician.FirstName = physician.FirstName;
                dbPhysician.LastName = physician.LastName;
                dbPhysician.Address = physician.Address;
                dbPhysician.PhoneNo = physician.PhoneNo;
                dbPhysician.Latitude = physician.Latitude;
                dbPhysician.Longitude = physician.Longitude;
                // The stored distance is in kilometres; the 1000.0 divisor keeps the fraction, so
                // 2500 metres gives 2.5.
                dbPhysician.DistanceInKm = physician.DistanceInMeters / 1000.0;
                dbPhysician.MedicalUnitName = physician.MedicalUnitName;

                await DatabaseConnection.UpdateAsync(dbPhysician);
            }
            // The appointment row is written after the physician, so the physician lookup in
            // GetAllAsync can find it by PhysicianId.
            var dbAppointment = CreateDbAppointment(appointment,  patientId);
            var result = await DatabaseConnection.InsertAsync(dbAppointment);
            // The Id is read back from the inserted row onto the caller's object, because
            // UpdateAsync later finds the row by that Id.
            appointment.Id = dbAppointment.Id;
            return result > 0;
        }

        public static async ValueTask<bool> SaveAllAsync(List<AppointmentServer> appointments, int patientId)
        {
            // A null or empty server list writes nothing and still reports success.
            if (appointments == null || appointments.Count == 0)
            {
                return true;
            }

            // Only future rows that already have a server id and are unconfirmed, confirmed or
            // requested can take server changes. The query is not filtered by patient, so any
            // stored patient's rows can match a server id.
            var dbRequestedAppointments = await DatabaseConnection.Table<DbAppointment>().Where(a => a.From > DateTime.Now && a.ServerId > 0 && (a.Status == (int)AppointmentStatus.Requested || a.Status == (int)AppointmentStatus.Unconfirmed || a.Status == (int)AppointmentStatus.Confirmed)).ToListAsync();
            var dbAppointmentsToUpdate = new List<DbAppointment>();
            
            foreach (var dbRequestedAppointment in dbRequestedAppointments)
            {
                // Server appointments are matched by ServerId; if the list repeats an id, only the
                // first entry is used.
                var serverAppointment = appointments.FirstOrDefault(sa => sa.Id == dbRequestedAppointment.ServerId);

                if (serverAppointment != null)
                {
                    // A change in status, start or end time triggers the update.
                    if (dbRequestedAppointment.Status != serverAppointment.Status || dbRequestedAppointment.From != serverAppointment.From || dbRequestedAppointment.To != serverAppointment.To)
                    {
                        dbRequestedAppointment.Status = serverAppointment.Status;
                        dbRequestedAppointment.From = serverAppointment.From;
                        dbRequestedAppointment.To = serverAppointment.To;
                        dbAppointmentsToUpdate.Add(dbRequestedAppointment);
                    }
                }                
            }

            // This runs even when the list is empty, i.e. when no matched row changed.
            await DatabaseConnection.UpdateAllAsync(dbAppointmentsToUpdate);

            // All rows are read again after the update, for every patient, so a server id already
            // stored for any patient is not inserted twice.
            var dbAppointments = await DatabaseConnection.Table<DbAppointment>().ToListAsync();
            var dbAppointmentsServerIds = dbAppointments.Select(a => a.ServerId);
            var dbPhysicians = await DatabaseConnection.Table<DbPhysician>().ToListAsync();
            var dbPhysiciansIds = dbPhysicians.Select(ph => ph.Id);
            
            // Past server appointments and already stored ids are skipped. With server ids 5, 7
            // and 9 all in the future and 5 stored locally, only 7 and 9 are inserted.
            var appointmentsToSave = appointments.Where(n => n.From > DateTime.Now && !dbAppointmentsServerIds.Contains(n.Id)).ToList();
            var dbAppointmentsToSave = new List<DbAppointment>();
            var dbPhysiciansToSave = new List<DbPhysician>();
            // The speciality list translates each server SpecialityId into the name stored on the
            // row.
            var specialities = SpecialitiesData.Get();
            foreach (var appointmentToSave in appointmentsToSave)
            {
                var dbAppointment = CreateDbAppointmentFromAppointmentServer(appointmentToSave, specialities, patientId);
                dbAppointmentsToSave.Add(dbAppointment);

                // Both the table and the pending list are checked, so two new appointments with
                // physician id 12 produce one physician row, not two.
                if (!PhysicianExistsInDatabase(dbPhysiciansIds, appointmentToSave.PhysicianId) && !PhysicianExistInNewlyCreated(dbPhysiciansToSave, appointmentToSave.PhysicianId))
                {
                    var dbPhysician = AppointmentServerToDbPhysician.Map(appointmentToSave);
                    dbPhysiciansToSave.Add(dbPhysician);
                }
            }
           
            // Appointments are inserted before their new physicians. The method returns true
            // without checking either insert count.
            await DatabaseConnection.InsertAllAsync(dbAppointmentsToSave);
            await DatabaseConnection.InsertAllAsync(dbPhysiciansToSave);

            return true;
        }

        private static bool PhysicianExistsInDatabase(IEnumerable<long> dbPhysiciansIds, long physicianId)
        {
            return dbPhysiciansIds.Contains(physicianId);
        }

        private static bool PhysicianExistInNewlyCreated(List<DbPhysician> dbPhysicians, long physicianId)
        {
            return dbPhysicians.Any(p => p.Id == physicianId);
        }

        public static async Task<bool> UpdateAsync(Appointment appointment)
        {
            // The row is found by local Id. If it is absent, nothing is written, Uploaded on the
            // caller's object is left as is, and the method returns false.
            var dbAppointment = await DatabaseConnection.Table<DbAppointment>().FirstOrDefaultAsync(d => d.Id == appointment.Id);
            if (dbAppointment != null)
            {
                dbAppointment.Uploaded = true;
                dbAppointment.ServerId = appointment.ServerId;
                dbAppointment.Status = appointment.Status;
                var result = await DatabaseConnection.UpdateAsync(dbAppointment);
                // The caller's object gets the same Uploaded flag that was written to the row.
                appointment.Uploaded = true;
                return result > 0;
            }
            return false;
        }

        /// <summary>
        /// patientId becomes the local PatientId column, while appointment.PatientId is stored as
        /// PatientServerId, the reverse of the mapping in GetAllAsync.
        /// </summary>
        private static DbAppointment CreateDbAppointment(Appointment appointment, long patientId )
        {
            return new DbAppointment
            {
                PatientId = patientId,
                From = appointment.From,
                To = appointment.To,
                Speciality = appointment.SpecialityName,
                ConsultReason = appointment.ConsultReason,
                Observations = appointment.Observations,
                PhysicianId = appointment.PhysicianId,
                PatientServerId = appointment.PatientId,
                InOffice = appointment.InOffice,
                Status = appointment.Status,
                ServerId = appointment.ServerId,
                Uploaded = appointment.Uploaded
            };
        }

        private static DbAppointment CreateDbAppointmentFromAppointmentServer(AppointmentServer appointmentServer, List<Speciality> specialities, long patientId)
        {
            // Rows built from server data are saved with Uploaded true and with ServerId set to
            // the server Id. SaveAllAsync uses that ServerId to skip these rows on later merges.
            var dbAppointment = new DbAppointment
            {
                PatientId = patientId,
                From = appointmentServer.From,
                To = appointmentServer.To
            };

            // An unknown SpecialityId leaves Speciality null instead of throwing.
            var speciality = specialities.FirstOrDefault(d => d.Id == appointmentServer.SpecialityId);
            dbAppointment.Speciality = speciality?.Name;
            dbAppointment.ConsultReason = appointmentServer.ConsultReason;
            dbAppointment.Observations = appointmentServer.Observations;
            dbAppointment.PhysicianId = appointmentServer.PhysicianId;
            dbAppointment.PatientServerId = appointmentServer.PatientId;
            dbAppointment.InOffice = appointmentServer.InOffice;
            dbAppointment.Status = appointmentServer.Status;
            dbAppointment.ServerId = appointmentServer.Id;
            dbAppointment.Uploaded = true;
            return dbAppointment;
        }
    }
}
