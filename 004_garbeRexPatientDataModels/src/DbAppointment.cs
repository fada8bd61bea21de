/*
 * Row model for the Appointments table, holding one appointment that spans From to To.
 */
using System;
using SQLite;

namespace garbeRex.Patient.Data.Models
{
    [Table("Appointments")]
    public class DbAppointment
    {
        /// <summary>
        /// SQLite assigns Id on insert, so it stays 0 until the row is saved.
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public long Id { get; set; }

        public string ConsultReason { get; set; }

        public string Observations { get; set; }

        public string Speciality { get; set; }

        public DateTime From { get; set; }

        public DateTime To { get; set; }

        public long PatientId { get; set; }

        public long PhysicianId { get; set; }

        public long PatientServerId { get; set; }

        public bool InOffice { get; set; }

        /// <summary>
        /// ServerId is stored apart from the local Id, and 0 is its unset value.
        /// </summary>
        public long ServerId { get; set; }

        public bool Uploaded { get; set; }

        public int Status { get; set; }
    }
}
