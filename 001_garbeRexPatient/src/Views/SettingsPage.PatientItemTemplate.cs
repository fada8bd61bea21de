/*
 * Sets the patient list's item template in code. For each patient item, the template builds a
 * one-cell grid with a name button on the left and two badge frames on the right. The item's
 * FullName and IsSelected drive these controls through bindings. Tapping the button sends the item
 * back to the page's SettingsPageViewModel through its SelectPatientCommand.
 */
using garbeRex.Patient.Converters;
using garbeRex.Patient.Effects;
using garbeRex.Patient.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace garbeRex.Patient.Views
{
    public partial class SettingsPage : ContentPage
    {

        /// <summary>
        /// Builds the row of one stored patient: a button that selects it and a badge that shows
        /// whether it is the selected one.
        /// </summary>
        private void LoadPatientItemTemplate()
        {
            // The factory runs for each row it creates, so each row gets its own controls and
            // converters. Colors, fonts and icons are read from App.Current resources at that
            // moment.
            this.PatientsCollection.ItemTemplate = new DataTemplate(() =>
            {
                // The grid has no row or column definitions, so all children share one cell and
                // overlap. Start and End alignment keeps the button on the left and the badges on
                // the right.
                Grid layoutGrid = new Grid();

                Button patientButton = new Button()
                {
                    HeightRequest = 48,
                    HorizontalOptions = LayoutOptions.Start,
                    Padding = new Thickness(16, 0, 16, 0),
                    CornerRadius = 10,
                    FontFamily = (OnPlatform<string>)App.Current.Resources["DefaultFont"]
                };
                // The row's binding context is the patient item, not the page. The command is
                // found by walking up to the nearest ancestor whose binding context is a
                // SettingsPageViewModel.
                patientButton.SetBinding(Button.CommandProperty, new Binding("SelectPatientCommand", source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(SettingsPageViewModel))));
                // "." binds the row's item itself, so the command receives the patient object as
                // its parameter.
                patientButton.SetBinding(Button.CommandParameterProperty, new Binding("."));
                patientButton.SetBinding(Button.TextProperty, new Binding("FullName"));
                // A selected row shows white text on dark turquoise, and an unselected row shows
                // turquoise text on faded turquoise.
                patientButton.SetBinding(Button.TextColorProperty, new Binding("IsSelected", converter: new BoolToColorConverter() { FalseColor = (Color)App.Current.Resources["TurquoiseColor"], TrueColor = Color.White }));
                patientButton.SetBinding(VisualElement.BackgroundColorProperty, new Binding("IsSelected", converter: new BoolToColorConverter() { FalseColor = (Color)App.Current.Resources["TurquoiseColorFade"], TrueColor = (Color)App.Current.Resources["TurquoiseColorDark"] }));

                layoutGrid.Children.Add(patientButton);

                Frame indicatorFrame = new Frame()
                {
                    HeightRequest = 30,
                    WidthRequest = 30,
                    HorizontalOptions = LayoutOptions.End,
                    VerticalOptions = LayoutOptions.Center,
                    CornerRadius = 4
                };
                // The check badge is visible only while IsSelected is true.
                indicatorFrame.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsSelected"));

                GradientEffect gradientEffect = new GradientEffect()
                {
                    GradientColors = (Color[])App.Current.Resources["TurquoiseGradientColors"]
                };

                Label indicatorLabel = new Label()
                {
                    HorizontalTextAlignment = TextAlignment.Center,
                    VerticalTextAlignment = TextAlignment.Center,
                    FontFamily = (OnPlatform<string>)App.Current.Resources["IconsFontGarbeRex"],
                    FontSize = 16,
                    Text = (string)App.Current.Resources["OkIcon"],
                    TextColor = Color.White
                };

                // The gradient effect sits on the inner grid, so it paints the area behind the
                // icon label inside the frame.
                Grid indicatorGrid = new Grid()
                {
                    Effects = { gradientEffect },
                    Children = { indicatorLabel }
                };
                indicatorFrame.Content = indicatorGrid;

                layoutGrid.Children.Add(indicatorFrame);

                Frame unselectedIndicatorFrame = new Frame()
                {
                    HeightRequest = 30,
                    WidthRequest = 30,
                    HorizontalOptions = LayoutOptions.End,
                    VerticalOptions = LayoutOptions.Center,
                    BackgroundColor = (Color)App.Current.Resources["TurquoiseColorFade"],
                    CornerRadius = 4
                };
                // This faded badge takes the same spot as the check badge, with its visibility
                // bound to IsSelected through the InverseBool resource converter.
                unselectedIndicatorFrame.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsSelected", converter: (IValueConverter)App.Current.Resources["InverseBool"]));

                layoutGrid.Children.Add(unselectedIndicatorFrame);

                return layoutGrid;
            });
        }
    }
}
