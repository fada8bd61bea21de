/*
 * Builds a one-line label showing an address, a space, then a distance, each in its own font
 * looked up by resource key. Both texts come from template bindings, so the label fills in only
 * inside a control template.
 */
using System;
using garbeRex.Patient.Business.Models;
using garbeRex.Patient.Sections.Appointments.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace garbeRex.Patient.Sections.Appointments.Views
{
    public partial class PhysiciansPage : ContentPage
    {
        private Label CreateAddressDistanceLabel()
        {
            var addressSpan = new Span
            {
                FontFamily = (OnPlatform<string>)FindResource("LightFont"),
                FontSize = 10
            };
            // The path is read from the templated parent, so this takes Address from that parent's
            // binding context.
            addressSpan.SetBinding(Span.TextProperty, new TemplateBinding("BindingContext.Address"));

            var distanceSpan = new Span
            {
                FontFamily = (OnPlatform<string>)FindResource("DefaultFont"),
                FontSize = 10
            };
            // F2 rounds to two decimals, e.g. 3.456 becomes "3.46 Km".
            distanceSpan.SetBinding(Span.TextProperty, new TemplateBinding("BindingContext.DistanceInKm", stringFormat: "{0:F2} Km"));

            var formattedText = new FormattedString();
            formattedText.Spans.Add(addressSpan);
            formattedText.Spans.Add(new Span { Text = " " });
            formattedText.Spans.Add(distanceSpan);

            return new Label
            {
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center,
                FormattedText = formattedText
            };
        }

        private object FindResource(string key)
        {
            // Page resources are checked first, so a page key overrides an application key of the
            // same name.
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
                return value;
            // A null result makes the font cast yield null, while a value of another type makes it
            // throw.
            return null;
        }
    }
}
