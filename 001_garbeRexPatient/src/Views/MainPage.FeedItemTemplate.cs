/*
 * Builds in code the feed-row template for the main page, where each feed item becomes a rounded,
 * shadowed card with an icon, a name line, a description line, a thin divider and a round arrow
 * badge. The item's Section string is compared with "1" to "6" by DataTriggers that choose the
 * card's shadow color, the icon's gradient and glyph, and the arrow's color, so a Section outside
 * that set keeps the plain defaults. Tapping the card runs HandleFeedCommand on the nearest
 * ancestor MainPageViewModel, passing the tapped item. Resources are looked up on the page first
 * and then on the application.
 */
using System;
using garbeRex.Patient.Controls;
using garbeRex.Patient.ViewModels;
using Xamarin.Forms;

namespace garbeRex.Patient.Views
{
    public partial class MainPage : ContentPage
    {
        private DataTemplate CreateFeedItemTemplate()
        {
            // The factory lambda runs once for each cell the list creates, so every cell gets its
            // own views, triggers and tap recognizer, and only the resource values are shared
            // between cells.
            return new DataTemplate(() =>
            {
                var cell = new ViewCell();

                // The outer padding (20 at the sides, 3 above, 13 below) spaces the cards apart
                // and leaves room for the shadow, which the card does not clip because
                // IsClippedToBounds is false.
                var rootGrid = new Grid
                {
                    Padding = new Thickness(20, 3, 20, 13)
                };

                var card = new ExtendedFrame
                {
                    Padding = new Thickness(0),
                    BackgroundColor = Color.White,
                    CornerRadius = 20f,
                    HasShadow = true,
                    IsClippedToBounds = false
                };
                // These set only the shadow's geometry (4 down, opacity 0.17, radius 6); its color
                // is left to the section triggers below.
                card.SetValue(ExtendedFrame.OffsetYProperty, 4);
                card.SetValue(ExtendedFrame.ShadowOpacityProperty, 0.17);
                card.SetValue(ExtendedFrame.ShadowRadiusProperty, 6);

                // Section holds one value at a time, so at most one of these triggers is active;
                // sections 2 and 6 both give a yellow shadow.
                card.Triggers.Add(CreateSectionTrigger(typeof(ExtendedFrame), "1",
                    new Setter { Property = ExtendedFrame.ShadowColorProperty, Value = GetResource("PurpleColor") }));
                card.Triggers.Add(CreateSectionTrigger(typeof(ExtendedFrame), "2",
                    new Setter { Property = ExtendedFrame.ShadowColorProperty, Value = GetResource("YellowColor") }));
                card.Triggers.Add(CreateSectionTrigger(typeof(ExtendedFrame), "3",
                    new Setter { Property = ExtendedFrame.ShadowColorProperty, Value = GetResource("BlueColor") }));
                card.Triggers.Add(CreateSectionTrigger(typeof(ExtendedFrame), "4",
                    new Setter { Property = ExtendedFrame.ShadowColorProperty, Value = GetResource("GreenColor") }));
                card.Triggers.Add(CreateSectionTrigger(typeof(ExtendedFrame), "5",
                    new Setter { Property = ExtendedFrame.ShadowColorProperty, Value = GetResource("RedColor") }));
                card.Triggers.Add(CreateSectionTrigger(typeof(ExtendedFrame), "6",
                    new Setter { Property = ExtendedFrame.ShadowColorProperty, Value = GetResource("YellowColor") }));

                var tapGesture = new TapGestureRecognizer();
                // The cell's binding context is the feed item itself, so the command is found by
                // walking up to the first ancestor whose BindingContext is a MainPageViewModel.
                tapGesture.SetBinding(TapGestureRecognizer.CommandProperty,
                    new Binding("HandleFeedCommand",
                        source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(MainPageViewModel))));
                // The "." path passes the whole feed item as the command parameter, not one of its
                // properties.
                tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
                card.GestureRecognizers.Add(tapGesture);

                // InputTransparent lets touches on the inner buttons and labels fall through to
                // the card's tap recognizer; without it the icon Button would take the tap. The
                // right margin is 0 so the arrow column reaches the card's edge.
                var contentGrid = new Grid
                {
                    Margin = new Thickness(16, 16, 0, 16),
                    ColumnSpacing = 0,
                    InputTransparent = true,
                    RowSpacing = 0
                };
                contentGrid.RowDefinitions.Add(new RowDefinition());
                contentGrid.RowDefinitions.Add(new RowDefinition());
                // The four columns are a 36-wide icon, the text filling the rest, a 1-wide divider
                // and a 36-wide arrow; the two rows above hold the name and the description.
                contentGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(36) });
                contentGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                contentGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1) });
                contentGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(36) });

                var iconFrame = new Frame
                {
                    HeightRequest = 35,
                    WidthRequest = 35,
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center,
                    Padding = new Thickness(0),
                    CornerRadius = 10f
                };
                // Spanning both rows centers the icon vertically against the two text lines.
                Grid.SetRowSpan(iconFrame, 2);

                // No Text is set here, so the glyph comes only from a section trigger; an item
                // with an unmatched Section shows an empty button.
                var iconButton = new Button
                {
                    FontFamily = (OnPlatform<string>)GetResource("IconsFontGarbeRex"),
                    FontSize = 25
                };
                iconButton.Triggers.Add(CreateSectionTrigger(typeof(Button), "1",
                    new Setter { Property = VisualElement.BackgroundProperty, Value = GetResource("PurpleGradient") },
                    new Setter { Property = Button.TextProperty, Value = GetResource("FeedIconAppointments") }));
                iconButton.Triggers.Add(CreateSectionTrigger(typeof(Button), "2",
                    new Setter { Property = VisualElement.BackgroundProperty, Value = GetResource("YellowGradient") },
                    new Setter { Property = Button.TextProperty, Value = GetResource("FeedIconDocuments") }));
                iconButton.Triggers.Add(CreateSectionTrigger(typeof(Button), "3",
                    new Setter { Property = VisualElement.BackgroundProperty, Value = GetResource("BlueGradient") },
                    new Setter { Property = Button.TextProperty, Value = GetResource("FeedIconInvestigations") }));
                iconButton.Triggers.Add(CreateSectionTrigger(typeof(Button), "4",
                    new Setter { Property = VisualElement.BackgroundProperty, Value = GetResource("GreenGradient") },
                    new Setter { Property = Button.TextProperty, Value = GetResource("FeedIconPrescriptions") }));
                iconButton.Triggers.Add(CreateSectionTrigger(typeof(Button), "5",
                    new Setter { Property = VisualElement.BackgroundProperty, Value = GetResource("RedGradient") },
                    new Setter { Property = Button.TextProperty, Value = GetResource("FeedIconLogin") }));
                iconButton.Triggers.Add(CreateSectionTrigger(typeof(Button), "6",
                    new Setter { Property = VisualElement.BackgroundProperty, Value = GetResource("YellowGradient") },
                    new Setter { Property = Button.TextProperty, Value = GetResource("FeedIconMessages") }));
                iconFrame.Content = iconButton;
                contentGrid.Children.Add(iconFrame);

                // The -2 top margin nudges the text up slightly, and tail truncation keeps long
                // names on one line with an ellipsis.
                var nameLabel = new Label
                {
                    Margin = new Thickness(14, -2, 0, 0),
                    VerticalTextAlignment = TextAlignment.Center,
                    FontFamily = (OnPlatform<string>)GetResource("DefaultFont"),
                    FontSize = 14,
                    LineBreakMode = LineBreakMode.TailTruncation
                };
                Grid.SetRow(nameLabel, 0);
                Grid.SetColumn(nameLabel, 1);
                nameLabel.SetBinding(Label.TextProperty, "Name");
                contentGrid.Children.Add(nameLabel);

                var descriptionLabel = new Label
                {
                    Margin = new Thickness(14, -2, 0, 0),
                    VerticalTextAlignment = TextAlignment.Center,
                    FontFamily = (OnPlatform<string>)GetResource("LightFont"),
                    FontSize = 14,
                    LineBreakMode = LineBreakMode.TailTruncation
                };
                Grid.SetRow(descriptionLabel, 1);
                Grid.SetColumn(descriptionLabel, 1);
                descriptionLabel.SetBinding(Label.TextProperty, "Description");
                contentGrid.Children.Add(descriptionLabel);

                // The vertical margin of -16 cancels the 16 top and bottom margins of contentGrid,
                // so the divider runs the full height of the card. Column 2 is 1 wide, which makes
                // it a 1-unit line.
                var separator = new BoxView
                {
                    Margin = new Thickness(0, -16),
                    BackgroundColor = (Color)GetResource("GrayColor"),
                    Opacity = 0.11
                };
                Grid.SetRow(separator, 0);
                Grid.SetRowSpan(separator, 2);
                Grid.SetColumn(separator, 2);
                contentGrid.Children.Add(separator);

                // A 22 by 22 frame with corner radius 11 forms a circle. InputTransparent keeps
                // taps going to the card.
                var arrowFrame = new Frame
                {
                    HeightRequest = 22,
                    WidthRequest = 22,
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center,
                    CornerRadius = 11f,
                    InputTransparent = true
                };
                Grid.SetRow(arrowFrame, 0);
                Grid.SetRowSpan(arrowFrame, 2);
                Grid.SetColumn(arrowFrame, 3);

                // The arrow's background color is set only by the triggers below, so an unmatched
                // Section leaves the default.
                var arrowButton = new Button
                {
                    FontFamily = (OnPlatform<string>)GetResource("IconsFontGarbeRex"),
                    Text = (string)GetResource("RightIcon"),
                    TextColor = Color.White
                };
                arrowButton.Triggers.Add(CreateSectionTrigger(typeof(Button), "1",
                    new Setter { Property = VisualElement.BackgroundColorProperty, Value = GetResource("PurpleAccentColor") }));
                arrowButton.Triggers.Add(CreateSectionTrigger(typeof(Button), "2",
                    new Setter { Property = VisualElement.BackgroundColorProperty, Value = GetResource("YellowAccentColor") }));
                arrowButton.Triggers.Add(CreateSectionTrigger(typeof(Button), "3",
                    new Setter { Property = VisualElement.BackgroundColorProperty, Value = GetResource("BlueAccentColor") }));
                arrowButton.Triggers.Add(CreateSectionTrigger(typeof(Button), "4",
                    new Setter { Property = VisualElement.BackgroundColorProperty, Value = GetResource("GreenAccentColor") }));
                arrowButton.Triggers.Add(CreateSectionTrigger(typeof(Button), "5",
                    new Setter { Property = VisualElement.BackgroundColorProperty, Value = GetResource("RedAccentColor") }));
                arrowButton.Triggers.Add(CreateSectionTrigger(typeof(Button), "6",
                    new Setter { Property = VisualElement.BackgroundColorProperty, Value = GetResource("YellowAccentColor") }));
                arrowFrame.Content = arrowButton;
                contentGrid.Children.Add(arrowFrame);

                card.Content = contentGrid;
                rootGrid.Children.Add(card);
                cell.View = rootGrid;
                return cell;
            });
        }

        /// <summary>
        /// Builds a trigger bound to the item's Section property. While that value equals the given
        /// string, the setters apply, and they are reverted when it changes. Each call creates a
        /// new DataTrigger, so no trigger instance is shared between controls.
        /// </summary>
        private static DataTrigger CreateSectionTrigger(Type targetType, string section, params Setter[] setters)
        {
            var trigger = new DataTrigger(targetType)
            {
                Binding = new Binding("Section"),
                Value = section
            };
            foreach (var setter in setters)
            {
                trigger.Setters.Add(setter);
            }
            return trigger;
        }

        /// <summary>
        /// Lookup order is the page's own Resources, which may be null, and then
        /// Application.Current.Resources. The application dictionary's indexer throws
        /// KeyNotFoundException if the key is missing there too. The casts at the call sites, such
        /// as to OnPlatform&lt;string&gt;, Color or string, throw if a resource has another type.
        /// </summary>
        private object GetResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
            {
                return value;
            }
            return Application.Current.Resources[key];
        }
    }
}
