/*
 * Consultation that groups investigations under a lab, date and medical unit; its text form lists
 * the investigation names.
 */
namespace garbeRex.Patient.Business.Models
{
    public class InvestigationConsult : BaseModel
    {
        public string LabName { get; set; } = "Laborator necunoscut temporar ";
        public System.Collections.Generic.List<Investigation> Investigations { get; set; }
        public System.DateTime Date { get; set; }
        public int ConsultationType { get; set; }
        public string MedicalUnit { get; set; }
        /// <summary>
        /// Maps ConsultationType to a short name: 1 gives Imagistics' name, 2 the other-type name,
        /// and 4 or any other number, including 0, gives Laboratory's name.
        /// </summary>
        public string ConsultationTypeName {
            get 
            {
                switch (ConsultationType)
                {
                    case 1:
                        return InvestigationType.Imagistics.Name;
                        
                    case 2:
                        return InvestigationType.OtherInvestigationType.Name;

                    case 4:
                        return InvestigationType.Laboratory.Name;

                    default:
                        return InvestigationType.Laboratory.Name;
                }
            } 
        }

        public int RegistryNumber { get; set; }

        public long PatientId { get; set; }

        /// <summary>
        /// Rebuilt on each read: null Investigations gives "No results", an empty list gives an
        /// empty string, and names A and B give "A; B; " with the trailing separator kept.
        /// </summary>
        public string StringifiedResults => ToString();

        public override string ToString()
        {
            var results = "";
            if (Investigations == null) return "No results";
            foreach (var investigation in Investigations)
                results += investigation.Name + "; ";

            return results;
        }
    }
}
