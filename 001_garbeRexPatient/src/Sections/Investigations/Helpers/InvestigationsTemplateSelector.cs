/*
 * Chooses the row template for each investigation in a list: items with parameters get
 * ParameterTemplate, and all others get NormalTemplate.
 */
using garbeRex.Patient.Business.Models;
using Xamarin.Forms;

namespace garbeRex.Patient.Sections.Investigations.Helpers
{
    public class InvestigationsTemplateSelector : DataTemplateSelector
    {
        public DataTemplate NormalTemplate { get; set; }

        public DataTemplate ParameterTemplate { get; set; }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            // Each item is cast to Investigation, so the bound list must hold only that type.
            if (!((Investigation)item).HasParamaters)
                return NormalTemplate;
            else
                return ParameterTemplate;
        }
    }
}
