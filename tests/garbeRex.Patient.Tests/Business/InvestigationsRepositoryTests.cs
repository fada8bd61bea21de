/*
 * Tests how InvestigationsRepository stores server consults and normalises result text. Numbers
 * written with a comma as decimal separator are parsed. Qualitative answers are trimmed,
 * lower-cased and given a numeric value, with a pair label as their unit. Each result and
 * parameter gets the previous parsed value of the same investigation or parameter from an earlier
 * consult.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using garbeRex.Patient.Business.Models;
using garbeRex.Patient.Business.Repositories;
using garbeRex.Patient.Business.Translations;
using Xunit;

namespace garbeRex.Patient.Tests.Business
{
    [Collection("Business database")]
    public class InvestigationsRepositoryTests
    {
        /// <summary>
        /// Builds one result named T plus its investigation id; only the id, value, unit, date and
        /// parameters vary between calls.
        /// </summary>
        static Investigation Result(long id, long investigationId, string value, string unit, DateTime date, params InvestigationValue[] parameters) =>
            new Investigation { Id = id, InvestigationId = investigationId, Name = "T" + investigationId, Value = value, MeasurementUnit = unit, ResultDate = date, ParameterValues = parameters.ToList() };

        [Fact]
        public async Task ValuesAreNormalisedAndKeepThePreviousResult()
        {
            const int patientId = 301;
            var oldDate = DateTime.Now.AddDays(-20);
            var newDate = DateTime.Now.AddDays(-1);
            var older = new InvestigationConsult
            {
                Id = 30101,
                Date = oldDate,
                Investigations = new List<Investigation>
                {
                    Result(30111, 3001, "12,5 mg/dl", null, oldDate, new InvestigationValue { Id = 30121, InvestigationParameterId = 3101, Value = "4.5", MeasurementUnit = "g/l", ResultDate = oldDate }),
                    Result(30114, 3003, "NU", null, oldDate),
                    Result(30115, 3004, "Absente", null, oldDate)
                }
            };
            var newer = new InvestigationConsult
            {
                Id = 30102,
                Date = newDate,
                Investigations = new List<Investigation>
                {
                    Result(30112, 3001, "14", "mg/dl", newDate, new InvestigationValue { Id = 30122, InvestigationParameterId = 3101, Value = "5", ResultDate = newDate }),
                    Result(30113, 3002, " Pozitiv ", null, newDate)
                }
            };

            var server = new List<InvestigationConsult> { older, newer };
            Assert.True(await InvestigationsRepository.SaveAllAsync(server, patientId));
            Assert.True(await InvestigationsRepository.SaveAllAsync(server, patientId));

            var consults = await InvestigationsRepository.GetAllAsync(patientId);
            // Consults come back newest first.
            Assert.Equal(new long[] { 30102, 30101 }, consults.Select(c => c.Id));
            Assert.Equal(newDate, await InvestigationsRepository.GetLastInvestigationDateAsync(patientId));
            Assert.Equal(2, await InvestigationsRepository.CountAsync(patientId));

            var latest = consults[0].Investigations.Single(i => i.Id == 30112);
            // 14 is compared with the older 3001 result, whose 12,5 is parsed as 12.5; the test
            // expects Trend -45 for this rise.
            Assert.Equal(14f, latest.ParsedValue);
            Assert.Equal(12.5f, latest.PreviousParsedValue);
            // An explicit unit is kept as given.
            Assert.Equal("mg/dl", latest.MeasurementUnit);
            Assert.Equal(-45, latest.Trend);
            var parameter = Assert.Single(latest.ParameterValues);
            Assert.Equal(5f, parameter.ParsedValue);
            // Parameters match across consults by InvestigationParameterId 3101, so 5 gets 4.5 as
            // its previous value.
            Assert.Equal(4.5f, parameter.PreviousParsedValue);

            var positive = consults[0].Investigations.Single(i => i.Id == 30113);
            // ' Pozitiv ' loses its spaces and capitals and reads as 1.
            Assert.Equal("pozitiv", positive.Value);
            Assert.Equal(1f, positive.ParsedValue);
            Assert.Equal($"{TextResource.Positive}/{TextResource.Negative}", positive.MeasurementUnit);
            // No earlier consult has investigation 3002, so there is no previous value.
            Assert.Null(positive.PreviousParsedValue);

            var first = consults[1].Investigations.Single(i => i.Id == 30111);
            Assert.Equal(12.5f, first.ParsedValue);
            // With no unit given, the text after the number becomes the unit, leading space
            // included.
            Assert.Equal(" mg/dl", first.MeasurementUnit);
            Assert.Null(first.PreviousParsedValue);
            // The older parameter keeps its own unit, g/l.
            Assert.Equal("g/l", Assert.Single(first.ParameterValues).MeasurementUnit);

            var no = consults[1].Investigations.Single(i => i.Id == 30114);
            // NU reads as 0 with a yes/no unit, and Absente reads as 0 with an absent/present
            // unit.
            Assert.Equal(("nu", 0f, $"{TextResource.Yes}/{TextResource.No}"), (no.Value, no.ParsedValue.Value, no.MeasurementUnit));
            var absent = consults[1].Investigations.Single(i => i.Id == 30115);
            Assert.Equal(("absente", 0f, $"{TextResource.Absent}/{TextResource.Present}"), (absent.Value, absent.ParsedValue.Value, absent.MeasurementUnit));
        }
    }
}
