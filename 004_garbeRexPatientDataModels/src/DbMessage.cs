/*
 * Row model for the Messages table, holding one message between a patient and a physician.
 */
using SQLite;
using System;

namespace garbeRex.Patient.Data.Models
{
    [Table("Messages")]
    public class DbMessage
    {
        /// <summary>
        /// SQLite assigns Id on insert; ServerId is kept separately.
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public long Id { get; set; }

        public long PatientId { get; set; }

        public long PhysicianId { get; set; }

        public string Subject { get; set; }

        public string Content { get; set; }

        public DateTime Date { get; set; }

        /// <summary>
        /// SyncDate is nullable and stays null until a value is set.
        /// </summary>
        public DateTime? SyncDate { get; set; }

        public bool Received { get; set; }

        public int Status { get; set; }

        public long ServerId { get; set; }
    }
}
