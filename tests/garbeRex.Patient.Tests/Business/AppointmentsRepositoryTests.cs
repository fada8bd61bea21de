/*
 * Tests AppointmentsRepository against the shared business database. A locally booked appointment
 * is saved with its physician and counts as uploaded once it has a server id. It is then merged
 * with the server's list by server id. Each test works under its own patient id, so rows left by
 * other tests in the same database never reach its lists. The list, count and next-appointment
 * queries are checked after every step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using garbeRex.Patient.Business.Models;
using garbeRex.Patient.Business.Repositories;
using garbeRex.Patient.Data;
using garbeRex.Patient.Data.Models;
using Xunit;

namespace garbeRex.Patient.Tests.Business
{
    [Collection("Business database")]
    public class AppointmentsRepositoryTests
    {
        [Fact]
        public async Task LocalAppointmentKeepsItsPhysicianAndServerAppointmentsAreMerged()
        {
            const int patientId = 101;
            var from = DateTime.Now.AddDays(3);
            // DistanceInMeters 2500 is expected back as DistanceInKm 2.5, and FullName puts the
            // last name first.
            var physician = new Physician { Id = 10101, OfficeId = 5, SubofficeId = 7, FirstName = "Ion", LastName = "Popescu", PhoneNo = "0722", Address = "Str. Mare 1", Latitude = 46.7, Longitude = 23.6, DistanceInMeters = 2500, MedicalUnitName = "Clinic" };
            // PatientId 900 differs from the patientId 101 passed to SaveAsync: the stored row
            // keeps 900 while it is still listed under 101.
            var appointment = new Appointment { From = from, To = from.AddMinutes(30), PhysicianId = physician.Id, SpecialityName = "Cardiology", PatientId = 900 };

            Assert.True(await AppointmentsRepository.SaveAsync(appointment, physician, patientId));
            Assert.True(appointment.Id > 0);

            var stored = Assert.Single(await AppointmentsRepository.GetAllAsync(patientId));
            Assert.Equal(appointment.Id, stored.Id);
            Assert.Equal(900, stored.PatientId);
            Assert.Equal("Popescu Ion", stored.Physician.FullName);
            Assert.Equal(2.5, stored.Physician.DistanceInKm);
            Assert.Equal(7, stored.SubOfficeId);
            // Without a ServerId the new appointment is still due for upload.
            Assert.Single(await AppointmentsRepository.GetAllNotUploadedAsync(patientId));

            appointment.ServerId = 10150;
            appointment.Status = (int)AppointmentStatus.Requested;
            Assert.True(await AppointmentsRepository.UpdateAsync(appointment));
            Assert.Empty(await AppointmentsRepository.GetAllNotUploadedAsync(patientId));

            // The server confirms the known one and adds an earlier one with a physician not
            // stored yet; a past one is dropped.
            var earlier = DateTime.Now.AddDays(1);
            var server = new List<AppointmentServer>
            {
                new AppointmentServer { Id = 10150, From = from, To = from.AddMinutes(30), PhysicianId = physician.Id, Status = (int)AppointmentStatus.Confirmed },
                new AppointmentServer { Id = 10151, From = earlier, To = earlier.AddMinutes(20), PhysicianId = 10102, PhysicianName = "Ionescu Maria", SubOfficeId = 3, SpecialityId = -1 },
                new AppointmentServer { Id = 10152, From = DateTime.Now.AddDays(-1), PhysicianId = 10102, PhysicianName = "Ionescu Maria" }
            };
            // Saving the same server list twice must not duplicate rows, which the count of 2
            // below confirms.
            Assert.True(await AppointmentsRepository.SaveAllAsync(server, patientId));
            Assert.True(await AppointmentsRepository.SaveAllAsync(server, patientId));

            var all = await AppointmentsRepository.GetAllAsync(patientId);
            // Rows come back by start time, so the one a day away comes before the one three days
            // away. The past 10152 is absent, and the local row now carries the confirmed status.
            Assert.Equal(new long[] { 10151, 10150 }, all.Select(a => a.ServerId));
            Assert.Equal((int)AppointmentStatus.Confirmed, all[1].Status);
            // The server's PhysicianName is split into last and first name for the new physician
            // row.
            Assert.Equal("Ionescu", all[0].Physician.LastName);
            Assert.Equal("Maria", all[0].Physician.FirstName);
            Assert.Equal(2, await AppointmentsRepository.CountAsync(patientId));
            // The next appointment is the earliest future one.
            Assert.Equal("Ionescu Maria", (await AppointmentsRepository.GetNextAppointmentAsync(patientId)).Physician.FullName);

            await AppointmentsRepository.DeleteAsync(all[0].Id);
            Assert.Equal(1, await AppointmentsRepository.CountAsync(patientId));
        }

        [Fact]
        public async Task AppointmentWhosePhysicianRowIsMissingIsStillListedAndCollectedForUpload()
        {
            const int patientId = 103;
            var from = DateTime.Now.AddDays(2);
            var appointment = new Appointment { From = from, To = from.AddMinutes(20), PhysicianId = 10301 };
            Assert.True(await AppointmentsRepository.SaveAsync(appointment, new Physician { Id = 10301, FirstName = "Dan", LastName = "Pop" }, patientId));
            // The physician row is gone, as when its insert failed.
            await BaseDatabase.DatabaseConnection.DeleteAsync<DbPhysician>(10301L);

            // The appointment is still listed and queued for upload with its PhysicianId, although
            // no physician row matches it.
            Assert.Equal(10301, Assert.Single(await AppointmentsRepository.GetAllAsync(patientId)).PhysicianId);
            Assert.Equal(10301, Assert.Single(await AppointmentsRepository.GetAllNotUploadedAsync(patientId)).PhysicianId);
        }

        [Fact]
        public async Task NoFutureAppointmentGivesMinValue()
        {
            // Patient 102 has no rows, so the result is an appointment whose From is
            // DateTime.MinValue rather than null.
            Assert.Equal(DateTime.MinValue, (await AppointmentsRepository.GetNextAppointmentAsync(102)).From);
        }
    }
}
