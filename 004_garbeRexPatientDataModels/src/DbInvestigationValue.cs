/*
 * Row model for the InvestigationValues table, holding one named result with its value, unit and
 * normal range.
 */
using SQLite;
using System;

namespace garbeRex.Patient.Data.Models
{
    [Table("InvestigationValues")]
    public class DbInvestigationValue
    {
        /// <summary>
        /// Id must be set by the caller, and a repeated Id fails on insert.
        /// </summary>
        [PrimaryKey]
        public long Id { get; set; }

        public string Name { get; set; }

        public string Value { get; set; }

        public string MeasurementUnit { get; set; }

        public string NormalValue { get; set; }

        public bool IsNormal { get; set; }

        public DateTime ResultDate { get; set; }

        public int? ResultStatus { get; set; }

        /// <summary>
        /// InvestigationParameterId is nullable, unlike the other id fields, so a row may carry
        /// none.
        /// </summary>
        public long? InvestigationParameterId { get; set; }

        public long LocalId { get; set; }

        public float? PreviousValue { get; set; }

        public long InvestigationId { get; set; }

        public float? ParsedValue { get; set; }

        public string ParsedMeasurementUnit { get; set; }
    }
}
