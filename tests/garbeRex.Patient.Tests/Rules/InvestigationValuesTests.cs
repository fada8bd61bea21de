/*
 * Saves one consult holding one investigation through `InvestigationsRepository`, reads it back,
 * and compares value, parsed value and unit. Each case uses its own patient id, and the ids of the
 * consult and investigation derive from it (907 gives 90700 and 90701), so the cases do not
 * collide in the shared business database. The collection attribute makes xUnit run these tests
 * one after another with the other tests of that collection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using garbeRex.Patient.Business.Models;
using garbeRex.Patient.Business.Repositories;
using Xunit;

namespace garbeRex.Patient.Tests.Rules
{
    /// <summary>
    /// How a result value from the server is stored for the charts (I1/I2): what is not a number, or no value
    /// at all, has no parsed value.
    /// </summary>
    [Collection("Business database")]
    public class InvestigationValuesTests
    {
        [Theory]
        [InlineData(907, "Nedetectabil", null, "Nedetectabil", null, "Nedetectabil")]
        [InlineData(908, null, null, null, null, null)]
        public async Task ResultValue_IsStoredNormalised(int patientId, string value, string unit, string storedValue, float? parsed, string storedUnit)
        {
            var date = DateTime.Now.AddDays(-1);
            var consult = new InvestigationConsult
            {
                Id = patientId * 100,
                Date = date,
                Investigations = new List<Investigation>
                {
                    new Investigation { Id = patientId * 100 + 1, InvestigationId = patientId, Name = "T", Value = value, MeasurementUnit = unit, ResultDate = date, ParameterValues = new List<InvestigationValue>() }
                }
            };
            // `SaveAllAsync` must report success, and the read-back must then find exactly one
            // consult with one investigation for the patient.
            Assert.True(await InvestigationsRepository.SaveAllAsync(new List<InvestigationConsult> { consult }, patientId));

            var stored = (await InvestigationsRepository.GetAllAsync(patientId)).Single().Investigations.Single();
            // A non-numeric value is kept as text with a null parsed value, and in the first case
            // its text also becomes the stored unit, although no unit was given. A missing value
            // leaves all three fields null.
            Assert.Equal((storedValue, parsed, storedUnit), (stored.Value, stored.ParsedValue, stored.MeasurementUnit));
        }
    }
}
