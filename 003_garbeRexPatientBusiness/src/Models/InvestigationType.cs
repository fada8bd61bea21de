/*
 * Fixed investigation types exposed as shared static instances with Ids 1 to 3;
 * InvestigationConsult shows their Name values.
 */
namespace garbeRex.Patient.Business.Models
{
    public class InvestigationType
    {
        public int Id { get; set; }
        public string Name { get; set; }

        public static readonly InvestigationType Laboratory = new InvestigationType { Id = 1, Name = "LAB" };
        public static readonly InvestigationType Imagistics = new InvestigationType { Id = 2, Name = "IMG" };
        public static readonly InvestigationType OtherInvestigationType = new InvestigationType { Id = 3, Name = "ALT" };
    }
}
