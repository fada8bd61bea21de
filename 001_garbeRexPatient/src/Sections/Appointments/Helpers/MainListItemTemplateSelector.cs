/*
 * Picks the list-row template for each MainListItem: the appointment template when the item
 * carries an Appointment, and the video-call template otherwise. Both templates are assigned to
 * the properties from outside the selector.
 */
using garbeRex.Patient.Sections.Appointments.Models;
using Xamarin.Forms;

namespace garbeRex.Patient.Sections.Appointments.Helpers
{
    public class MainListItemTemplateSelector : DataTemplateSelector
    {
        /// <summary>
        /// Anything without an Appointment is treated as a past video call.
        /// </summary>
        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            // Every item must be a MainListItem, because the as-cast yields null for any other
            // type and the next line reads through the result.
            var mainListItem = item as MainListItem;
            if (mainListItem.Appointment == null)
            {
                return this.VideoCallTemplate;
            }

            return this.AppointmentTemplate;
        }

        public DataTemplate AppointmentTemplate { get; set; }
        public DataTemplate VideoCallTemplate { get; set; }
    }
}
