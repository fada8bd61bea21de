/*
 * Single measured value with its unit, normal range and previous value, held in both text and
 * parsed numeric forms.
 */
using System;

namespace garbeRex.Patient.Business.Models
{
    public class InvestigationValue:BaseModel
    {

        public string Name { get; set; }
        public string Value { get; set; }
        public string MeasurementUnit { get; set; }
        public string NormalValue { get; set; }
        public bool IsNormal { get; set; }
        public DateTime ResultDate { get; set; }
        public int? ResultStatus { get; set; }

        public long? InvestigationParameterId { get; set; }

        public long LocalId { get; set; }

        public string PreviousValue { get; set; }
        public float? PreviousParsedValue { get; set; }
        public float? ParsedValue { get; set;}
        public int ServerId { get; set; }

        /// <summary>
        /// Returns 0 unless both parsed values are present; otherwise a drop gives 45, a rise -45
        /// and equality 0, so previous 5.0 and current 4.2 gives 45.
        /// </summary>
        public int Trend
        {
            get
            {
                if (ParsedValue != null && PreviousParsedValue != null)
                {
                    if (ParsedValue < PreviousParsedValue) return 45;
                    if (ParsedValue > PreviousParsedValue) return -45;
                        return 0;
                }
                return 0;
            }
        }
    }
}
