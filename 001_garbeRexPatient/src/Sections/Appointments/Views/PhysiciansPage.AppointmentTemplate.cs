/*
 * Builds in code the visual tree for one appointment card: a rounded frame with a purple gradient,
 * holding a two-row grid that shows an appointment's start time over its date. The card's data
 * comes from the templated parent through template bindings. Tapping the card runs a command on
 * the nearest ancestor page view model and passes it the appointment. Colours, fonts and a
 * converter are fetched by key, first from the elements in parentValues and then from the
 * application, so parentValues must be set before LoadDataTemplate runs.
 */
using Xamarin.Forms.Xaml;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using System.Collections.Generic;
using garbeRex.Patient.Sections.Appointments.ViewModels;

namespace garbeRex.Patient.Sections.Appointments.Views
{
    public partial class PhysiciansPage : ContentPage
    {
        private sealed partial class AppointmentTemplate
        {
            internal sealed partial class AppointmentCard
            {
                /// <summary>
                /// The elements around the template whose resources it may use.
                /// </summary>
                internal object[] parentValues;

                /// <summary>
                /// Each call returns a new Frame with its own NameScope. Every resource is looked
                /// up while the tree is built, so one missing key stops the whole card from being
                /// created.
                /// </summary>
                internal object LoadDataTemplate()
                {
                    var frame = new Frame();
                    var nameScope = new NameScope();
                    NameScope.SetNameScope(frame, nameScope);

                    // The frame takes its BindingContext from the templated parent, which makes
                    // the tap parameter below refer to the appointment item.
                    frame.SetBinding(BindableObject.BindingContextProperty, new TemplateBinding("BindingContext"));
                    frame.SetValue(Frame.CornerRadiusProperty, 10f);
                    // The converter keyed NullToVisible turns the templated BindingContext into
                    // the frame's visibility.
                    frame.SetBinding(VisualElement.IsVisibleProperty,
                        new TemplateBinding("BindingContext", converter: (IValueConverter)FindStaticResource("NullToVisible")));

                    frame.Background = new LinearGradientBrush
                    {
                        EndPoint = new Point(1, 0),
                        GradientStops =
                        {
                            new GradientStop { Offset = 0f, Color = (Color)FindStaticResource("PurpleColorLight") },
                            new GradientStop { Offset = 1f, Color = (Color)FindStaticResource("PurpleColorDark") }
                        }
                    };

                    var tapGesture = new TapGestureRecognizer();
                    // The command is searched for by walking up to the nearest ancestor whose
                    // BindingContext is a PhysiciansPageViewModel, because the card's own context
                    // is the appointment.
                    tapGesture.SetBinding(TapGestureRecognizer.CommandProperty,
                        new Binding("NavigateToAddAppointmentPageCommand",
                            source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(PhysiciansPageViewModel))));
                    // The path "." passes the frame's whole BindingContext, the appointment
                    // itself, as the command parameter.
                    tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
                    frame.GestureRecognizers.Add(tapGesture);

                    var grid = new Grid
                    {
                        RowSpacing = 0d
                    };
                    grid.RowDefinitions.Add(new RowDefinition());
                    grid.RowDefinitions.Add(new RowDefinition());

                    // The negative bottom margin pulls the time down toward the date in the row
                    // below.
                    var timeLabel = new Label
                    {
                        Margin = new Thickness(0d, 0d, 0d, -5d),
                        HorizontalTextAlignment = TextAlignment.Center,
                        VerticalTextAlignment = TextAlignment.End
                    };
                    timeLabel.SetValue(Grid.RowProperty, 0);
                    timeLabel.FontFamily = (OnPlatform<string>)FindStaticResource("LightFont");
                    timeLabel.FontSize = 22d;
                    // HH:mm gives 24-hour time, so five past two in the afternoon shows as 14:05.
                    timeLabel.SetBinding(Label.TextProperty, new TemplateBinding("BindingContext.From", stringFormat: "{0:HH:mm}"));
                    timeLabel.TextColor = Color.White;
                    grid.Children.Add(timeLabel);

                    var dateLabel = new Label
                    {
                        HorizontalTextAlignment = TextAlignment.Center,
                        VerticalTextAlignment = TextAlignment.Center
                    };
                    dateLabel.SetValue(Grid.RowProperty, 1);
                    dateLabel.FontFamily = (OnPlatform<string>)FindStaticResource("LightFont");
                    dateLabel.FontSize = 10d;
                    // dd.MM.yyyy gives the zero-padded day, the month and the four-digit year,
                    // separated by dots.
                    dateLabel.SetBinding(Label.TextProperty, new TemplateBinding("BindingContext.From", stringFormat: "{0:dd.MM.yyyy}"));
                    dateLabel.TextColor = Color.White;
                    grid.Children.Add(dateLabel);

                    frame.Content = grid;
                    return frame;
                }

                private object FindStaticResource(string key)
                {
                    // Entries are checked in array order and the first match wins. Entries that
                    // are not VisualElements, or have no Resources, are skipped. A null array
                    // throws NullReferenceException.
                    foreach (var parent in parentValues)
                    {
                        if (parent is VisualElement element
                            && element.Resources != null
                            && element.Resources.TryGetValue(key, out var value))
                        {
                            return value;
                        }
                    }

                    // Application-level resources are only used when no entry in parentValues
                    // holds the key.
                    if (Application.Current != null
                        && Application.Current.Resources != null
                        && Application.Current.Resources.TryGetValue(key, out var applicationValue))
                    {
                        return applicationValue;
                    }

                    // The exception names the missing key.
                    throw new KeyNotFoundException($"StaticResource not found for key {key}");
                }
            }
        }
    }
}
