/*
 * Row model for the PrescriptionDrugs table, holding one drug line of a prescription.
 */
using SQLite;

namespace garbeRex.Patient.Data.Models
{
    [Table("PrescriptionDrugs")]
    public class DbPrescriptionDrug
    {
        /// <summary>
        /// The caller supplies Id, since it is not auto-incremented, and a duplicate fails on
        /// insert.
        /// </summary>
        [PrimaryKey]
        public long Id { get; set; }

        public long PrescriptionId { get; set; }

        /// <summary>
        /// Pos is a plain int, so 0 is stored when it is not set.
        /// </summary>
        public int Pos { get; set; }

        public int PrescibedType { get; set; }

        public string DiagnosticType { get; set; }

        public string Diagnostic { get; set; }

        public string ActiveSubstance { get; set; }

        public string ComercialName { get; set; }

        public string AdministrationForm { get; set; }

        public string Concentration { get; set; }

        public string Dose { get; set; }

        /// <summary>
        /// Quantity is a double, so fractional amounts are kept, while NoDaysTreatment is a whole
        /// number of days.
        /// </summary>
        public double Quantity { get; set; }

        public int NoDaysTreatment { get; set; }

        public string Compensation { get; set; }

        public string CompensationList { get; set; }
    }
}
