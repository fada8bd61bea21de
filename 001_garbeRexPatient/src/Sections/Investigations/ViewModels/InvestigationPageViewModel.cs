/*
 * Holds one InvestigationConsult for a page view and raises a change notification named Consult on
 * every assignment, even of the same object.
 */
using garbeRex.Patient.Business.Models;
using garbeRex.Patient.ViewModels;

namespace garbeRex.Patient.Sections.Investigations.ViewModels
{
    public class InvestigationPageViewModel : ViewModelBase
    {
        private InvestigationConsult _consult;

        public InvestigationPageViewModel(InvestigationConsult investigationConsult)
        {
            // Goes through the setter rather than the field, so the notification also fires during
            // construction.
            Consult = investigationConsult;
        }

        public InvestigationConsult Consult
        {
            get
            {
                return _consult;
            }
            set
            {

                _consult = value;
                RaisePropertyChanged("Consult");


            }
        }




    }
}
