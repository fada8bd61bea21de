/*
 * Row model for the VideoCalls table, recording one call's session, date and duration.
 */
using System;
using SQLite;

namespace garbeRex.Patient.Data.Models
{
    [Table("VideoCalls")]
    public class DbVideoCall
    {
        /// <summary>
        /// SQLite assigns this int Id on insert.
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }

        public long PatientId { get; set; }

        public long PhysicianId { get; set; }

        public string SessionId { get; set; }

        public DateTime Date { get; set; }

        public TimeSpan Duration { get; set; }
    }
}
