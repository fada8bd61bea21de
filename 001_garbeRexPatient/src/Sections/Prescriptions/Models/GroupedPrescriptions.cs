/*
 * An observable list of prescription drugs that also carries the prescription they belong to, for
 * binding grouped lists.
 */
using System.Collections.ObjectModel;
using garbeRex.Patient.Business.Models.Prescription;
using PrescriptionModel = garbeRex.Patient.Business.Models.Prescription.Prescription;

namespace garbeRex.Patient.Sections.Prescriptions.Models
{
    public class GroupedPrescriptions : ObservableCollection<PrescriptionDrug>
    {
        #region Properties

        public PrescriptionModel Prescription { get; set; }

        #endregion
    }
}
