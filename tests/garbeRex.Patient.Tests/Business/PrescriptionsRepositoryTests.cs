/*
 * Tests PrescriptionsRepository. Server prescriptions are stored once each with their drugs and
 * come back newest first. The summary, treatment length and days left are derived from the drugs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using garbeRex.Patient.Business.Models.Prescription;
using garbeRex.Patient.Business.Repositories;
using Xunit;

namespace garbeRex.Patient.Tests.Business
{
    [Collection("Business database")]
    public class PrescriptionsRepositoryTests
    {
        [Fact]
        public async Task PrescriptionsComeBackWithTheirDrugsAndRemainingDays()
        {
            const int patientId = 201;
            var older = new Prescription { Id = 20101, Series = "A", No = "1", Date = DateTime.Today.AddDays(-30), PhysicianName = "Popescu Ion" };
            var newer = new Prescription { Id = 20102, Series = "A", No = "2", Date = DateTime.Today.AddDays(-2), PhysicianName = "Popescu Ion" };
            newer.Drugs.Add(new PrescriptionDrug { Id = 20111, PrescriptionId = 20102, Crt = 1, ComercialName = "Aspirin", NoDaysTreatment = 10, Quantity = 1.5 });
            newer.Drugs.Add(new PrescriptionDrug { Id = 20112, PrescriptionId = 20102, Crt = 2, ComercialName = "Paracetamol", NoDaysTreatment = 1 });
            older.Drugs.Add(new PrescriptionDrug { Id = 20113, PrescriptionId = 20101, Crt = 1, ComercialName = "Nurofen", NoDaysTreatment = 5 });

            var server = new List<Prescription> { older, newer };
            Assert.True(await PrescriptionsRepository.SaveAllAsync(server, patientId));
            Assert.True(await PrescriptionsRepository.SaveAllAsync(server, patientId));

            var stored = await PrescriptionsRepository.GetAllAsync(patientId);
            Assert.Equal(new long[] { 20102, 20101 }, stored.Select(p => p.Id));
            // Drugs keep their Crt order.
            Assert.Equal(new long[] { 20111, 20112 }, stored[0].Drugs.Select(d => d.Id));
            Assert.Equal("Aspirin, Paracetamol", stored[0].DrugsSummary);
            // The prescription's NoDaysTreatment is the longest of its drugs, 10.
            Assert.Equal(10, stored[0].NoDaysTreatment);
            // Prescribed two days ago, the 10-day drug has 8 days left and the 1-day drug has 0,
            // not -1.
            Assert.Equal(new[] { 8, 0 }, stored[0].Drugs.Select(d => d.DaysRemaining));
            // TreatmentProgress matches the 8 days left out of 10, to three decimals.
            Assert.Equal(0.8f, stored[0].Drugs[0].TreatmentProgress, 3);
            // A fractional Quantity survives storage.
            Assert.Equal(1.5, stored[0].Drugs[0].Quantity);
            Assert.Equal("Nurofen", Assert.Single(stored[1].Drugs).ComercialName);

            Assert.Equal(2, await PrescriptionsRepository.CountAsync(patientId));
            Assert.Equal("2", (await PrescriptionsRepository.GetLastPrescriptionAsync(patientId)).No);
            // Patient 202 has no prescriptions, so there is no last one.
            Assert.Null(await PrescriptionsRepository.GetLastPrescriptionAsync(202));
        }
    }
}
