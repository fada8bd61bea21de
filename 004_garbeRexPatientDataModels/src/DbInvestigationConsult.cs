/*
 * Row model for the InvestigationConsults table, holding one lab consult with its date and
 * patient.
 */
using SQLite;
using System;

namespace garbeRex.Patient.Data.Models
{
    [Table("InvestigationConsults")]
    public class DbInvestigationConsult
    {
        /// <summary>
        /// The caller must supply Id, since it is not auto-incremented.
        /// </summary>
        [PrimaryKey]
        public long Id { get; set; }

        public string LabName { get; set; }

        public DateTime Date { get; set; }

        public int ConsultationType { get; set; }

        public int RegistryNumber { get; set; }

        public long PatientId { get; set; }

        public string MedicalUnit { get; set; }
    }
}
