using garbeRex.Patient.Sections.Appointments.Models;
using Xamarin.Forms;

namespace garbeRex.Patient.Sections.Appointments.Helpers
{
    public class PhysicianItemTemplateSelector : DataTemplateSelector
    {
        /// <summary>
        /// A physician with no free slot gets the row with the phone badge instead of slot cards.
        /// </summary>
        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            var physiciansListItem = item as PhysiciansListItem;
            if (physiciansListItem.Appointment1 == null)
            {
                return this.NoAppointmentsTemplate;
            }

            return this.DefaultTemplate;
        }

        public DataTemplate DefaultTemplate { get; set; }
        public DataTemplate NoAppointmentsTemplate { get; set; }
    }
}
