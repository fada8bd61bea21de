/*
 * Builds, for one speciality item, a grid holding a rounded frame around a button whose text,
 * colors and command come from bindings. Styling resources are looked up first on the owning page
 * stored in root, then on the application. Tapping the button runs the page view model's selection
 * command with the item itself as the parameter.
 */
using Xamarin.Forms;
using garbeRex.Patient.Sections.Appointments.ViewModels;

namespace garbeRex.Patient.Sections.Appointments.Views {
    
    
    /// <summary>
    /// FilterPage
    /// </summary>
    public partial class FilterPage : ContentPage {
        private sealed class SpecialityTemplate {
            /// <summary>
            /// Owning page whose Resources are searched first; while it is null, lookups use
            /// application resources only.
            /// </summary>
            internal FilterPage root;
            
            public SpecialityTemplate() {
            }
            
            internal object LoadDataTemplate() {
                var grid = new Grid();
                var frame = new Frame {
                    HeightRequest = 44,
                    WidthRequest = 100,
                    VerticalOptions = LayoutOptions.Center,
                    Margin = new Thickness(0, 3, 0, 3),
                    CornerRadius = 10
                };
                var button = new Button {
                    Margin = new Thickness(0),
                    Padding = new Thickness(0)
                };
                // Background and text color both follow the item's IsSelected through converters,
                // so changing that flag restyles the button.
                button.SetBinding(VisualElement.BackgroundProperty,
                    new Binding("IsSelected", converter: (IValueConverter)FindResource("BoolToBrush")));
                // The button's binding context is the item, so the command comes from the nearest
                // ancestor binding context of type FilterPageViewModel.
                button.SetBinding(Button.CommandProperty,
                    new Binding("SelectSpecialityCommand",
                        source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(FilterPageViewModel))));
                button.SetBinding(Button.CommandParameterProperty, new Binding("."));
                button.FontFamily = (OnPlatform<string>)FindResource("LightFont");
                // DefaultFontSize must resolve to a double, because the looked-up value is unboxed
                // directly.
                button.FontSize = (double)FindResource("DefaultFontSize");
                button.SetBinding(Button.TextProperty, new Binding("Code"));
                button.SetBinding(Button.TextColorProperty,
                    new Binding("IsSelected", BindingMode.OneWay, (IValueConverter)FindResource("BoolToColor")));
                frame.Content = button;
                grid.Children.Add(frame);
                return grid;
            }
            
            /// <summary>
            /// Returns the page's value for the key if present, else the application's, else null.
            /// </summary>
            private object FindResource(string key) {
                object value;
                if (root != null && root.Resources != null && root.Resources.TryGetValue(key, out value)) {
                    return value;
                }
                if (Application.Current != null && Application.Current.Resources != null && Application.Current.Resources.TryGetValue(key, out value)) {
                    return value;
                }
                return null;
            }
        }
    }
}
