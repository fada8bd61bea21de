/*
 * Builds a three-row control template for a physician entry that stacks the full name, medical
 * unit and speciality as labels, each taking its text from the templated control's binding
 * context.
 */
using garbeRex.Patient.Sections.Appointments.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace garbeRex.Patient.Sections.Appointments.Views
{
    public partial class PhysiciansPage : ContentPage
    {
        private ControlTemplate CreatePhysicianTemplate ()
        {
            // The factory lambda runs each time the template is applied, so every templated
            // control gets its own grid and labels instead of sharing one instance.
            return new ControlTemplate (() =>
            {
                var grid = new Grid { RowSpacing = 3 };
                // The star row takes any extra height, while the two auto rows size to their text.
                grid.RowDefinitions.Add (new RowDefinition { Height = GridLength.Star });
                grid.RowDefinitions.Add (new RowDefinition { Height = GridLength.Auto });
                grid.RowDefinitions.Add (new RowDefinition { Height = GridLength.Auto });

                var nameLabel = new Label
                {
                    HorizontalTextAlignment = TextAlignment.Start,
                    VerticalTextAlignment = TextAlignment.Start,
                    FontFamily = (OnPlatform<string>)FindResource ("DefaultFont"),
                    FontSize = 12,
                    TextColor = (Color)FindResource ("PurpleColor")
                };
                // TemplateBinding resolves against the templated control, so the path reads
                // FullName from that control's binding context, not the label's own.
                nameLabel.SetBinding (Label.TextProperty, new TemplateBinding ("BindingContext.FullName"));
                Grid.SetRow (nameLabel, 0);
                grid.Children.Add (nameLabel);

                var unitLabel = new Label
                {
                    HorizontalTextAlignment = TextAlignment.Start,
                    VerticalTextAlignment = TextAlignment.Center,
                    FontFamily = (OnPlatform<string>)FindResource ("LightFont"),
                    FontSize = 10
                };
                unitLabel.SetBinding (Label.TextProperty, new TemplateBinding ("BindingContext.MedicalUnitName"));
                Grid.SetRow (unitLabel, 1);
                grid.Children.Add (unitLabel);

                var specialityLabel = new Label
                {
                    HorizontalTextAlignment = TextAlignment.Start,
                    VerticalTextAlignment = TextAlignment.End,
                    FontFamily = (OnPlatform<string>)FindResource ("LightFont"),
                    FontSize = 10
                };
                // Binding paths are resolved by name at run time, so a misspelt property leaves
                // the label empty rather than failing to compile.
                specialityLabel.SetBinding (Label.TextProperty, new TemplateBinding ("BindingContext.Speciality"));
                Grid.SetRow (specialityLabel, 2);
                grid.Children.Add (specialityLabel);

                return grid;
            });
        }
    }   
}
