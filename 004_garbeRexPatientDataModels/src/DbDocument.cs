/*
 * Row model for the Documents table, describing one stored file together with its metadata.
 */
using SQLite;
using System;

namespace garbeRex.Patient.Data.Models
{
    [Table("Documents")]
    public class DbDocument
    {
        /// <summary>
        /// Unlike most models here, the key is an int; SQLite assigns it on insert.
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }

        public string FileNameWithExtension { get; set; }

        public string Name { get; set; }

        public long PatientId { get; set; }

        public bool Medical { get; set; }

        public bool IsPublic { get; set; }

        public DateTime LastModified { get; set; }

        /// <summary>
        /// SyncDate and IssuedDate are nullable, so a row can carry no date at all.
        /// </summary>
        public DateTime? SyncDate { get; set; }

        public string Observations { get; set; }

        public DateTime? IssuedDate { get; set; }

        public string Issuer { get; set; }

        public long ServerId { get; set; }

        public long MessageId { get; set; }
    }
}
