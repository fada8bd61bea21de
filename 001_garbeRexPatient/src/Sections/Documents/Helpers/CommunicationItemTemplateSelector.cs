/*
 * Chooses a list cell template for each communication entry. Entries without a document get
 * MessageTemplate and all others get DocumentTemplate.
 */
using garbeRex.Patient.Sections.Documents.Models;
using Xamarin.Forms;

namespace garbeRex.Patient.Sections.Documents.Helpers
{
    public class CommunicationItemTemplateSelector : DataTemplateSelector
    {
        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            var communicationItem = item as CommunicationItem;
            if (communicationItem.Document == null)
            {
                return this.MessageTemplate;
            }

            return this.DocumentTemplate;            
        }

        /// <summary>
        /// Both templates are assigned from outside, typically in XAML, before the list renders.
        /// </summary>
        public DataTemplate DocumentTemplate { get; set; }
        public DataTemplate MessageTemplate { get; set; }
    }
}
