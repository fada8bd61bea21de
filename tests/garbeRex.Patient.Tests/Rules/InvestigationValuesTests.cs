using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using garbeRex.Patient.Business.Models;
using garbeRex.Patient.Business.Repositories;
using garbeRex.Patient.Business.Translations;
using Xunit;

namespace garbeRex.Patient.Tests.Rules
{
    /// <summary>
    /// How a result value from the server is stored for the charts (I1/I2): answer words become 1 or 0
    /// with a pair of labels (of the current language) as unit, numbers are read with either decimal separator, a given unit wins,
    /// and what is not a number has no parsed value.
    /// </summary>
    [Collection("Business database")]
    public class InvestigationValuesTests
    {
        [Theory]
        [InlineData(901, "DA", null, "da", 1f, "Yes/No")]
        [InlineData(902, "True", null, "true", 1f, "Yes/No")]
        [InlineData(903, " Prezente", null, "prezente", 1f, "Absent/Present")]
        [InlineData(904, "NEGATIV", null, "negativ", 0f, "Positive/Negative")]
        [InlineData(905, "-2,75", "mmol/l", "-2,75", -2.75f, "mmol/l")]
        [InlineData(906, "1,234.5", null, "1,234.5", null, "")]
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
            Assert.True(await InvestigationsRepository.SaveAllAsync(new List<InvestigationConsult> { consult }, patientId));

            var stored = (await InvestigationsRepository.GetAllAsync(patientId)).Single().Investigations.Single();
            var labels = storedUnit switch
            {
                "Yes/No" => $"{TextResource.Yes}/{TextResource.No}",
                "Positive/Negative" => $"{TextResource.Positive}/{TextResource.Negative}",
                "Absent/Present" => $"{TextResource.Absent}/{TextResource.Present}",
                _ => storedUnit
            };
            Assert.Equal((storedValue, parsed, labels), (stored.Value, stored.ParsedValue, stored.MeasurementUnit));
        }
    }
}
