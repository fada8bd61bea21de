/*
 * Reads and writes a patient's lab investigation history through the shared DatabaseConnection,
 * mapping three tables (consults, investigations and their parameter values) to business models
 * and back. GetAllAsync loads one patient's consults newest first, loads every investigation and
 * value row, and attaches children to parents in memory by id. SaveAllAsync inserts just the
 * consults whose Id is not yet stored, plus their children, adding a parsed numeric value, a
 * derived measurement unit and the parsed value of the previous result of the same test. The
 * parsing helpers share character sets and an en-US culture built once in the static constructor.
 */
using garbeRex.Patient.Business.Helpers;
using garbeRex.Patient.Business.Models;
using garbeRex.Patient.Business.Translations;
using garbeRex.Patient.Data;
using garbeRex.Patient.Data.Models;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;

namespace garbeRex.Patient.Business.Repositories
{
    public abstract class InvestigationsRepository: BaseDatabase
    {
        /// <summary>
        /// Characters kept by TryParseValue: digits, comma, period and minus. Every other character
        /// is dropped before parsing.
        /// </summary>
        private static char[] numericChars;
        /// <summary>
        /// Characters kept by TryParseMeasurementUnit alongside letters, so units such as "mg/dl",
        /// "%" or "x10" keep their symbols.
        /// </summary>
        private static char[] specialChars;
        /// <summary>
        /// A fixed en-US culture makes "." the decimal separator whatever the device culture is.
        /// TryParseValue turns commas into periods before it uses this.
        /// </summary>
        private static CultureInfo culture;

        static InvestigationsRepository()
        {
            numericChars = "0123456789,.-".ToCharArray();
            specialChars = "/%xX ".ToCharArray();
            culture = new CultureInfo("en-US");
        }

        public static Task<int> CountAsync(int patientId)
        {
            return DatabaseConnection
                .Table<DbInvestigationConsult>()
                .CountAsync(d => d.PatientId == patientId);
        }

        /// <summary>
        /// Returns DateTime.MinValue when the patient has no consults, so callers can compare dates
        /// without a null check.
        /// </summary>
        public static async Task<DateTime> GetLastInvestigationDateAsync(int patientId)
        {
            var dbInvestigationConsult = await DatabaseConnection
                .Table<DbInvestigationConsult>()
                .Where(d => d.PatientId == patientId)
                .OrderByDescending(
                    inv => inv.Date
                )
                .FirstOrDefaultAsync();

            return dbInvestigationConsult?.Date ?? DateTime.MinValue;
        }

        /// <summary>
        /// Consults are filtered by patient and ordered newest first. Investigation and value rows
        /// are loaded whole and matched to their parents in memory, so the order of children
        /// follows table order.
        /// </summary>
        public static async Task<List<InvestigationConsult>> GetAllAsync(int patientId)
        {
            var dbInvestigationConsults = await DatabaseConnection
                .Table<DbInvestigationConsult>()
                .Where(d => d.PatientId == patientId)
                .OrderByDescending(
                    ic => ic.Date
                )
                .ToListAsync();

            // Not filtered by patient. Rows belonging to other patients' consults are read but
            // never attached, because they match no consult id below.
            var dbInvestigations = await DatabaseConnection
                .Table<DbInvestigation>()
                .ToListAsync();

            var dbInvestigationValues = await DatabaseConnection
                .Table<DbInvestigationValue>()
                .ToListAsync();

            var investigationConsults = new List<InvestigationConsult>();

            foreach (var dbInvestigationConsult in dbInvestigationConsults)
            {
                var investigationConsult = new InvestigationConsult
                {
                    Id = dbInvestigationConsult.Id,
                    Date = dbInvestigationConsult.Date,
                    ConsultationType = dbInvestigationConsult.ConsultationType,
                    LabName = dbInvestigationConsult.LabName,
                    PatientId = dbInvestigationConsult.PatientId,
                    RegistryNumber = dbInvestigationConsult.RegistryNumber,
                    MedicalUnit = dbInvestigationConsult.MedicalUnit
                };

                investigationConsults.Add(investigationConsult);

                investigationConsult.Investigations = new List<Investigation>();
                // Child rows link to their consult through InvestigationConsultId, the same key
                // SaveAllAsync writes from the consult's Id.
                foreach (var dbInvestigation in dbInvestigations.Where(d => d.InvestigationConsultId == dbInvestigationConsult.Id).ToList())
                {
                    var investigation = new Investigation
                    {
                        Id = dbInvestigation.Id,
                        Name = dbInvestigation.Name,
                        Value = dbInvestigation.Value,
                        MeasurementUnit = dbInvestigation.ParsedMeasurementUnit,
                        ParsedValue = dbInvestigation.ParsedValue,
                        PreviousParsedValue = dbInvestigation.PreviousValue,
                        NormalValue = dbInvestigation.NormalValue,
                        IsNormal = dbInvestigation.IsNormal,
                        ResultDate = dbInvestigation.ResultDate,
                        ResultStatus = dbInvestigation.ResultStatus,
                        LocalId = dbInvestigation.LocalId,
                        ConsultationId = dbInvestigation.InvestigationConsultId,
                        InvestigationGroup = dbInvestigation.InvestigationGroup,
                        InvestigationId = dbInvestigation.InvestigationId,
                        HasParamaters = dbInvestigation.HasParamaters
                    };

                    investigationConsult.Investigations.Add(investigation);

                    investigation.ParameterValues = new List<InvestigationValue>();
                    foreach (var dbInvestigationValue in dbInvestigationValues.Where(d => d.InvestigationId == dbInvestigation.Id).ToList())
                    {
                        var investigationValue = new InvestigationValue
                        {
                            Id = dbInvestigationValue.Id,
                            Name = dbInvestigationValue.Name,
                            Value = dbInvestigationValue.Value,
                            MeasurementUnit = dbInvestigationValue.ParsedMeasurementUnit,
                            NormalValue = dbInvestigationValue.NormalValue,
                            IsNormal = dbInvestigationValue.IsNormal,
                            ResultDate = dbInvestigationValue.ResultDate,
                            ResultStatus = dbInvestigationValue.ResultStatus,
                            InvestigationParameterId = dbInvestigationValue.InvestigationParameterId,
                            LocalId = dbInvestigationValue.LocalId,
                            ParsedValue = dbInvestigationValue.ParsedValue,
                            PreviousParsedValue = dbInvestigationValue.PreviousValue
                        };

                        investigation.ParameterValues.Add(investigationValue);
                    }
                }
            }

            return investigationConsults;
        }

        /// <summary>
        /// Returns true for null or empty input without touching the database, and true after the
        /// inserts. Exceptions thrown by the database calls propagate to the caller.
        /// </summary>
        public static async ValueTask<bool> SaveAllAsync(List<InvestigationConsult> investigationConsults, int patientId)
        {
            if (investigationConsults == null || investigationConsults.Count == 0)
            {
                return true;
            }

            var orderedInvestigationConsults = investigationConsults
                .OrderByDescending(ic => ic.Date)
                .ToList();

            // Flattened across all passed consults, including ones already stored, and ordered
            // newest ResultDate first. This order lets FirstOrDefault below pick the latest
            // earlier result. Example: results for one test dated January, March and May; for the
            // May result the filter keeps March, then January, and March is chosen.
            var investigations = orderedInvestigationConsults
                .SelectMany(a => a.Investigations)
                .OrderByDescending(i => i.ResultDate)
                .ToList();

            var investigationValues = investigations
                .SelectMany(a => a.ParameterValues)
                .OrderByDescending(i => i.ResultDate)
                .ToList();

            // Holds the ids of all stored consults, for any patient. newInvestigationConsults is
            // lazy, so the filter runs while the loop below enumerates it.
            var dbInvestigationConsultIds = (await DatabaseConnection.Table<DbInvestigationConsult>().ToListAsync()).Select(ic => ic.Id);
            var newInvestigationConsults = orderedInvestigationConsults.Where(n => !dbInvestigationConsultIds.Contains(n.Id));

            var dbInvestigationConsults = new List<DbInvestigationConsult>();
            var dbInvestigations = new List<DbInvestigation>();
            var dbInvestigationValues = new List<DbInvestigationValue>();
            // Consults already in the table are skipped whole, so their investigations and values
            // are neither inserted nor updated here.
            foreach (var investigationConsult in newInvestigationConsults)
            {
                var dbInvestigationConsult = new DbInvestigationConsult
                {
                    Id = investigationConsult.Id,
                    Date = investigationConsult.Date,
                    ConsultationType = investigationConsult.ConsultationType,
                    LabName = investigationConsult.LabName,
                    PatientId = patientId,
                    RegistryNumber = investigationConsult.RegistryNumber,
                    MedicalUnit = investigationConsult.MedicalUnit
                };

                dbInvestigationConsults.Add(dbInvestigationConsult);

                foreach (var investigation in investigationConsult.Investigations)
                {
                    // The strict "<" excludes results with the same ResultDate, so two results of
                    // one test on the same date never point at each other.
                    var lastValue = investigations
                        .Where(i =>
                            i.InvestigationId == investigation.InvestigationId &&
                            i.ResultDate < investigation.ResultDate
                        )
                        .FirstOrDefault();

                    var dbInvestigation = new DbInvestigation
                    {
                        Id = investigation.Id,
                        Name = investigation.Name,
                        Value = Lexer.IsBoolean(investigation.Value) ? Parser.ParseBooleanText(investigation.Value) : investigation.Value,
                        MeasurementUnit = investigation.MeasurementUnit,
                        ParsedValue = TryParseValue(investigation.Value),
                        ParsedMeasurementUnit = TryParseMeasurementUnit(investigation.MeasurementUnit, investigation.Value),
                        NormalValue = investigation.NormalValue,
                        IsNormal = investigation.IsNormal,
                        ResultDate = investigation.ResultDate,
                        ResultStatus = investigation.ResultStatus,
                        LocalId = investigation.LocalId,
                        PreviousValue = lastValue == null ? null : TryParseValue(lastValue.Value),
                        InvestigationConsultId = dbInvestigationConsult.Id,
                        InvestigationGroup = investigation.InvestigationGroup,
                        InvestigationId = investigation.InvestigationId,
                        HasParamaters = investigation.HasParamaters
                    };

                    dbInvestigations.Add(dbInvestigation);

                    foreach (var investigationValue in investigation.ParameterValues)
                    {
                        // Matched by InvestigationParameterId across every value in the input, so
                        // an earlier result can come from another investigation or another
                        // consult.
                        var lastInvestigationValue = investigationValues
                            .Where(i =>
                                i.InvestigationParameterId == investigationValue.InvestigationParameterId &&
                                i.ResultDate < investigationValue.ResultDate
                            )
                            .FirstOrDefault();

                        var dbInvestigationValue = new DbInvestigationValue
                        {
                            Id = investigationValue.Id,
                            Name = investigationValue.Name,
                            Value = Lexer.IsBoolean(investigationValue.Value) ? Parser.ParseBooleanText(investigationValue.Value) : investigationValue.Value,
                            MeasurementUnit = investigationValue.MeasurementUnit,
                            ParsedValue = TryParseValue(investigationValue.Value),
                            ParsedMeasurementUnit = TryParseMeasurementUnit(investigationValue.MeasurementUnit, investigationValue.Value),
                            NormalValue = investigationValue.NormalValue,
                            IsNormal = investigationValue.IsNormal,
                            ResultDate = investigationValue.ResultDate,
                            ResultStatus = investigationValue.ResultStatus,
                            InvestigationParameterId = investigationValue.InvestigationParameterId,
                            LocalId = investigationValue.LocalId,
                            PreviousValue = lastInvestigationValue == null ? null : TryParseValue(lastInvestigationValue.Value),
                            InvestigationId = investigation.Id
                        };

                        dbInvestigationValues.Add(dbInvestigationValue);
                    }
                }
            }

            // Parents are inserted before children. Each call passes true so its batch runs in its
            // own transaction; the three batches are separate transactions.
            await DatabaseConnection.InsertAllAsync(dbInvestigationConsults, true);
            await DatabaseConnection.InsertAllAsync(dbInvestigations, true);
            await DatabaseConnection.InsertAllAsync(dbInvestigationValues, true);

            return true;
        }

        /// <summary>
        /// An explicit unit always wins. Otherwise a unit is derived from the letters and special
        /// characters in the value. Example: "12 mg/dl" keeps " mg/dl", leading space included.
        /// When the kept text reads as yes/no, positive/negative or absent/present, a localized
        /// pair such as "Yes/No" replaces it.
        /// </summary>
        private static string TryParseMeasurementUnit(string measureUnit, string value)
        {
            if (!string.IsNullOrWhiteSpace(measureUnit))
            {
                return measureUnit;
            }

            // Returns null when the unit is blank and there is no value to derive one from.
            if (string.IsNullOrWhiteSpace(value))
            {
                return null;
            }

            var valAsString = new string(value.Where(c => char.IsLetter(c) || specialChars.Any(n => n == c)).ToArray());

            if (Lexer.IsYesNo(valAsString))
            {
                return $"{TextResource.Yes}/{TextResource.No}";
            }
            else if (Lexer.IsPositiveNegative(valAsString))
            {
                return $"{TextResource.Positive}/{TextResource.Negative}";
            }
            else if (Lexer.IsAbsentPresent(valAsString))
            {
                return $"{TextResource.Absent}/{TextResource.Present}";
            }

            // May be an empty string when the value holds only digits and punctuation, for example
            // "5.2".
            return valAsString;
        }

        /// <summary>
        /// Blank input gives null. Boolean-like text is mapped by Parser.ParseBoolean. Anything
        /// else is stripped to numericChars, commas become periods, and the remainder is parsed.
        /// </summary>
        private static float? TryParseValue(string value)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                return null;
            }

            if (Lexer.IsBoolean(value))
            {
                return Parser.ParseBoolean(value);
            }

            // Example: "5,2 mmol/L" becomes "5,2", then "5.2", and parses to 5.2. "1,234.5"
            // becomes "1.234.5", and "3-5" stays "3-5"; both fail to parse and give null.
            var numericValAsString = new string(value.Where(c => numericChars.Any(n => n == c)).ToArray());
            numericValAsString = numericValAsString.Replace(",", ".");

            try
            {
                return float.Parse(numericValAsString, culture.NumberFormat);
            }
            catch
            {
                // Any parse failure, including an empty string after stripping, gives null instead
                // of throwing.
                return null;
            }
        }
    }
}
