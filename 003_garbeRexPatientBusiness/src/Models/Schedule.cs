/*
 * Describes one schedule slot of a user in a sub-office: its date and weekday, a From–To time
 * range as TimeSpans, estimated minutes, observations and an unavailable flag.
 */
using System;

namespace garbeRex.Patient.Business.Models
{
    public class Schedule
    {
        public string DayOfWeekName { get; set; }
        public long SubOfficeId { get; set; }
        public long UserId { get; set; }
        public DateTime Date { get; set; }
        public int DayOfWeekNr { get; set; }
        public TimeSpan From { get; set; }
        public TimeSpan To { get; set; }
        public int EstimatedMinutes { get; set; }
        public string Observations { get; set; }
        public bool IsUnavailable { get; set; }
    }
}
