/*
 * Describes one drug line of a prescription: diagnostic, active substance and commercial name,
 * dose, form, concentration, quantity, treatment days and compensation. It also has a
 * PrescriptionId field for the owning Prescription's Id.
 */
namespace garbeRex.Patient.Business.Models.Prescription
{
    public class PrescriptionDrug
    {
        public long Id { get; set; }
        public int Crt {get;set;}

        public long PrescriptionId { get; set; }

        public int PrescibedType { get; set; }
        public string DiagnosticType { get; set; }
        public string Diagnostic { get; set; }
        public string ActiveSubstance { get; set; }
        public string ComercialName { get; set; }
        public string Dose { get; set; }
        /// <summary>
        /// A double, so fractional quantities can be stored.
        /// </summary>
        public double Quantity { get; set; }
        public int NoDaysTreatment { get; set; }
        public string Compensation { get; set; }
        public string CompensationList { get; set; }
        public string AdministrationForm { get; set; }
        public string Concentration { get; set; }

        //extra propertie
        public float TreatmentProgress { get; set; }
        //extra propertie
        public int DaysRemaining { get; set; }


    }
}
