/*
 * Row model for the Investigations table, holding one named result with its value, unit and normal
 * range.
 */
using SQLite;
using System;

namespace garbeRex.Patient.Data.Models
{
    [Table("Investigations")]
    public class DbInvestigation
    {
        /// <summary>
        /// There is no AutoIncrement, so the caller must set Id, and inserting an Id that already
        /// exists fails.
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

        public long LocalId { get; set; }

        /// <summary>
        /// PreviousValue and ParsedValue are nullable floats kept next to the text Value; null
        /// means no number is held.
        /// </summary>
        public float? PreviousValue { get; set; }

        public bool HasParamaters { get; set; }

        public int InvestigationGroup { get; set; }

        public long InvestigationId { get; set; }

        public float? ParsedValue { get; set; }

        public string ParsedMeasurementUnit { get; set; }

        public long InvestigationConsultId { get; set; }
    }
}
