/*
 * Builds, in code, the row view for a physician who has no appointments: a white rounded card
 * holding a grid with the physician's initials, name and address, a phone caption, and a tappable
 * phone pill. LoadDataTemplate creates a fresh cell tree on each call. It resolves styles, colors,
 * fonts and templates through FindResource, and the page's call command through FindByName. Both
 * helpers read parentValues, so that field must be filled before LoadDataTemplate runs.
 */
using System.Collections.Generic;

using garbeRex.Patient.Business.Translations;
using garbeRex.Patient.Controls;

using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace garbeRex.Patient.Sections.Appointments.Views
{
    public partial class PhysiciansPage : ContentPage
    {
        private sealed partial class NoAppointmentsCell
        {
            /// <summary>
            /// The elements around the template whose resources and names it may use.
            /// </summary>
            internal object[] parentValues;

            /// <summary>
            /// Every lookup runs while the cell is built, so a missing resource or name throws here
            /// rather than later at bind time.
            /// </summary>
            internal object LoadDataTemplate()
            {
                var viewCell = new ViewCell();
                // Each created cell gets its own name scope, so named elements in one row are kept
                // apart from those in other rows.
                NameScope.SetNameScope(viewCell, new NameScope());

                // Row 0 holds initials (50-unit column) and name (remaining width), row 1 the
                // address across both columns, and row 2, fixed at 20 units, the phone caption and
                // pill.
                var grid = new Grid
                {
                    ColumnSpacing = 10,
                    RowSpacing = 2,
                    RowDefinitions =
                    {
                        new RowDefinition { Height = GridLength.Auto },
                        new RowDefinition { Height = GridLength.Auto },
                        new RowDefinition { Height = 20 }
                    },
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = 50 },
                        new ColumnDefinition { Width = GridLength.Star }
                    }
                };

                var initialsView = new TemplatedView();
                Grid.SetColumn(initialsView, 0);
                // The three templated views take the row item's Physician as their binding
                // context, so their control templates bind relative to the physician rather than
                // the row item.
                initialsView.SetBinding(BindableObject.BindingContextProperty, "Physician");
                initialsView.ControlTemplate = (ControlTemplate)FindResource("PhysicianInitialsTemplate");
                grid.Children.Add(initialsView);

                var nameView = new TemplatedView();
                Grid.SetColumn(nameView, 1);
                nameView.SetBinding(BindableObject.BindingContextProperty, "Physician");
                nameView.ControlTemplate = (ControlTemplate)FindResource("PhysicianNameTemplate");
                grid.Children.Add(nameView);

                var addressView = new TemplatedView();
                Grid.SetRow(addressView, 1);
                Grid.SetColumnSpan(addressView, 2);
                addressView.SetBinding(BindableObject.BindingContextProperty, "Physician");
                addressView.ControlTemplate = (ControlTemplate)FindResource("PhysicianAddressTemplate");
                grid.Children.Add(addressView);

                var phoneCaptionLabel = new Label
                {
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalTextAlignment = TextAlignment.Start,
                    FontFamily = (OnPlatform<string>)FindResource("LightFont"),
                    FontSize = 12,
                    Text = TextResource.Phone
                };
                Grid.SetRow(phoneCaptionLabel, 2);
                Grid.SetColumn(phoneCaptionLabel, 0);
                grid.Children.Add(phoneCaptionLabel);

                var phoneFrame = new ExtendedFrame
                {
                    HorizontalOptions = LayoutOptions.Start,
                    Padding = new Thickness(8, 0, 8, 0),
                    BackgroundColor = (Color)FindResource("PurpleColorLight"),
                    CornerRadius = 10,
                    HasShadow = false
                };
                Grid.SetRow(phoneFrame, 2);
                Grid.SetColumn(phoneFrame, 1);
                phoneFrame.SetValue(ExtendedFrame.GradientDirectionProperty, GradientDirection.LeftToRightDiagonal);
                // Visibility comes from the StringNullOrWhiteSpaceToBool converter applied to
                // Physician.PhoneNo, so the pill tracks whether a number is present.
                phoneFrame.SetBinding(VisualElement.IsVisibleProperty, new Binding("Physician.PhoneNo", converter: (IValueConverter)FindResource("StringNullOrWhiteSpaceToBool")));
                phoneFrame.SecondaryColor = (Color)FindResource("PurpleColorDark");

                var callGesture = new TapGestureRecognizer();
                // The command lives on the page, not on the row: the element named
                // "physiciansPage" is found in the parents' name scopes, and its
                // BindingContext.CallCommand is bound. The row's Physician is passed as the
                // command parameter.
                callGesture.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.CallCommand", source: FindByName("physiciansPage")));
                callGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, "Physician");
                phoneFrame.GestureRecognizers.Add(callGesture);

                var phoneLabel = new Label
                {
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalTextAlignment = TextAlignment.Center,
                    FontFamily = (OnPlatform<string>)FindResource("MediumFont"),
                    FontSize = 12,
                    TextColor = Color.White
                };
                Grid.SetRow(phoneLabel, 1);
                phoneLabel.SetBinding(Label.TextProperty, "Physician.PhoneNo");
                // The label is the frame's only content, so the tap gesture on the frame covers
                // the whole phone number.
                phoneFrame.Content = phoneLabel;
                grid.Children.Add(phoneFrame);

                var frame = new Frame
                {
                    Margin = new Thickness(0, 3, 0, 13),
                    Padding = 10,
                    BackgroundColor = Color.White,
                    CornerRadius = 20,
                    Content = grid
                };

                viewCell.View = frame;
                return viewCell;
            }

            private object FindResource(string key)
            {
                // Parents are checked in array order and the first element whose resources contain
                // the key wins, so nearer scopes should come first.
                foreach (var parent in parentValues)
                {
                    // Elements are searched by their own resources; other parents are skipped.
                    if (parent is VisualElement resourcesProvider
                        && resourcesProvider.Resources != null
                        && resourcesProvider.Resources.TryGetValue(key, out var value))
                        return value;
                }

                // Application-wide resources are consulted only after no parent element supplied
                // the key.
                if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out var applicationValue))
                    return applicationValue;

                // An unresolved key ends cell creation with this exception.
                throw new KeyNotFoundException($"StaticResource not found for key {key}");
            }

            private object FindByName(string name)
            {
                foreach (var parent in parentValues)
                {
                    if (parent is BindableObject bindable)
                    {
                        // Parents without a name scope yield null through the conditional access
                        // and are passed over, as are scopes that lack the name.
                        var value = NameScope.GetNameScope(bindable)?.FindByName(name);
                        if (value != null)
                            return value;
                    }
                }

                // If no parent scope knows the name, cell creation stops with this exception.
                throw new KeyNotFoundException($"Can not find the object referenced by {name}");
            }
        }
    }
}
