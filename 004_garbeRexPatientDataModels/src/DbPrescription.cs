/*
 * Row model for the Prescriptions table, holding one prescription header with its patient and
 * physician details.
 */
using SQLite;
using System;

namespace garbeRex.Patient.Data.Models
{
    [Table("Prescriptions")]
    public class DbPrescription
    {
        /// <summary>
        /// Id has no AutoIncrement, so each row needs a caller-supplied, unique Id.
        /// </summary>
        [PrimaryKey]
        public long Id { get; set; }

        public string Series { get; set; }

        public string No { get; set; }

        public string Source { get; set; }

        public string TypeCode { get; set; }

        public bool IsOnline { get; set; }

        public string MedicalUnit { get; set; }

        public string PhysicianInsuranceHouse { get; set; }

        public string PhysicianContract { get; set; }

        public string PhysicianPhoneNo { get; set; }

        /// <summary>
        /// The physician's name and other details are stored as text on the row itself, next to
        /// PhysicianId, so reading them needs no join.
        /// </summary>
        public string PhysicianName { get; set; }

        public string PhysicianStencil { get; set; }

        public string PhysicianTaxCode { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public string InsuredState { get; set; }

        /// <summary>
        /// Date is written as ticks by the shared connection's storeDateTimeAsTicks setting.
        /// </summary>
        public DateTime Date { get; set; }

        public long PatientId { get; set; }

        public long PhysicianId { get; set; }

        public long OfficeId { get; set; }
    }
}
