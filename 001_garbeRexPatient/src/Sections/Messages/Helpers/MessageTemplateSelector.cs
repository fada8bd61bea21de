/*
 * Picks the cell template for each message in a list: SentTemplate for messages the patient sent,
 * ReceivedTemplate for received ones.
 */
using garbeRex.Patient.Business.Models;
using garbeRex.Patient.Sections.Messages.ViewModels;
using Xamarin.Forms;

namespace garbeRex.Patient.Sections.Messages.Helpers
{
    public class MessageTemplateSelector : DataTemplateSelector
    {
        public DataTemplate ReceivedTemplate { get; set; }

        public DataTemplate SentTemplate { get; set; }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            // Items are cast directly, so anything bound here must be a Message or the cast
            // throws.
            var message = (Message)item;

            if (!message.Received)
            {
                return SentTemplate;
            }

            return ReceivedTemplate;
        }
    }
}
