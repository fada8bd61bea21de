/*
 * Builds the prescription page in code. The page has a back-button row, a 170-unit gradient header
 * card showing the series, date, physician, phone, contract, tax code and source, and a recycled
 * drug list bound to Prescription.Drugs. Every value is bound from the page's BindingContext. Taps
 * on the phone and on the QR image run CallCommand and NavigateToPdfPageCommand.
 */
namespace garbeRex.Patient.Sections.Prescriptions.Views
{
    using FFImageLoading.Forms;
    using garbeRex.Patient.Business.Translations;
    using garbeRex.Patient.Controls;
    using garbeRex.Patient.Effects;
    using garbeRex.Patient.Sections.Prescriptions.ViewModels;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PrescriptionPage : ContentPage
    {
        #region Fields

        private ExtendedFrame header;
        /// <summary>
        /// Placed in header rows 2 to 5 with EndAndExpand, so it overlaps the phone, contract, tax
        /// code and source rows at the right edge.
        /// </summary>
        private ImageButton ImageButtonQr;

        #endregion

        #region Methods

        /// <summary>
        /// Throws if the key is missing from application resources or holds another type.
        /// </summary>
        private static T GetResource<T>(string key)
        {
            return (T)Application.Current.Resources[key];
        }

        private void InitializeComponent()
        {
            BackgroundColor = Color.White;

            var rootGrid = new Grid { RowSpacing = 0 };
            rootGrid.SetDynamicResource(Xamarin.Forms.Layout.PaddingProperty, "SafeAreaInsets");
            rootGrid.Effects.Add(new GradientEffect
            {
                GradientColors = GetResource<Color[]>("GreenGradientColors"),
                Opacity = 0.1f
            });
            rootGrid.RowDefinitions.Add(new RowDefinition { Height = 50 });
            rootGrid.RowDefinitions.Add(new RowDefinition { Height = 170 });
            rootGrid.RowDefinitions.Add(new RowDefinition());

            rootGrid.Children.Add(new Button { Style = GetResource<Style>("NavigateBackButtonStyle") });

            var drugsList = new ListView(ListViewCachingStrategy.RecycleElement)
            {
                Margin = new Thickness(-16, -24, -16, 0),
                BackgroundColor = Color.Transparent,
                HasUnevenRows = true,
                SeparatorVisibility = SeparatorVisibility.None,
                Header = new Grid { HeightRequest = 32 },
                ItemTemplate = new DataTemplate(CreateDrugItem)
            };
            drugsList.SetBinding(ListView.ItemsSourceProperty, "Prescription.Drugs");
            Grid.SetRow(drugsList, 2);
            rootGrid.Children.Add(drugsList);

            header = new ExtendedFrame
            {
                Padding = new Thickness(0),
                CornerRadius = 20,
                HasShadow = true,
                ShadowColor = GetResource<Color>("GreenColorLight")
            };
            header.SetValue(ExtendedFrame.OffsetYProperty, 8);
            header.SetValue(ExtendedFrame.ShadowOpacityProperty, 0.7);
            header.SetValue(ExtendedFrame.ShadowRadiusProperty, 15);
            Grid.SetRow(header, 1);

            var headerFrame = new Frame { CornerRadius = 10 };

            var headerBackground = new Grid { ColumnSpacing = 0, RowSpacing = 0 };
            headerBackground.Effects.Add(new GradientEffect
            {
                GradientColors = GetResource<Color[]>("GreenGradientColors"),
                GradientDirection = garbeRex.Patient.Effects.GradientDirection.LeftToRightDiagonal,
                Opacity = 1f
            });
            headerBackground.Children.Add(new CachedImage
            {
                Aspect = Aspect.AspectFill,
                Source = "transparent_circles.png"
            });

            var headerContent = new Grid
            {
                Padding = new Thickness(16),
                ColumnSpacing = 0,
                IsClippedToBounds = true,
                RowSpacing = 0
            };
            for (var i = 0; i < 6; i++)
            {
                headerContent.RowDefinitions.Add(new RowDefinition());
            }

            // Series / number
            var seriesLabel = new Label
            {
                FontFamily = GetResource<OnPlatform<string>>("MediumFont"),
                FontSize = 17,
                TextColor = Color.White
            };
            seriesLabel.SetBinding(Label.TextProperty, "Prescription.Series");
            var numberLabel = new Label
            {
                FontFamily = GetResource<OnPlatform<string>>("MediumFont"),
                FontSize = 17,
                TextColor = Color.White
            };
            numberLabel.SetBinding(Label.TextProperty, "Prescription.No");
            var seriesStack = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children =
                {
                    seriesLabel,
                    new Label
                    {
                        FontFamily = GetResource<OnPlatform<string>>("MediumFont"),
                        FontSize = 17,
                        Text = "/",
                        TextColor = Color.White
                    },
                    numberLabel
                }
            };
            headerContent.Children.Add(seriesStack);

            // Date
            var dateLabel = new Label
            {
                FontFamily = GetResource<OnPlatform<string>>("MediumFont"),
                FontSize = 17,
                TextColor = Color.White
            };
            dateLabel.SetBinding(Label.TextProperty, "Prescription.Date", stringFormat: "{0:dd.MM.yyyy}");
            var dateStack = new StackLayout
            {
                HorizontalOptions = LayoutOptions.End,
                Orientation = StackOrientation.Horizontal,
                Children =
                {
                    new Label
                    {
                        FontFamily = GetResource<OnPlatform<string>>("LightFont"),
                        Text = TextResource.Date,
                        TextColor = Color.White,
                        VerticalTextAlignment = TextAlignment.Center
                    },
                    dateLabel
                }
            };
            headerContent.Children.Add(dateStack);

            // Physician
            var physicianNameLabel = new Label
            {
                FontFamily = GetResource<OnPlatform<string>>("DefaultFont"),
                TextColor = Color.White,
                VerticalTextAlignment = TextAlignment.Center
            };
            physicianNameLabel.SetBinding(Label.TextProperty, "Prescription.PhysicianName");
            var physicianStack = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children =
                {
                    new Label
                    {
                        FontFamily = GetResource<OnPlatform<string>>("LightFont"),
                        Text = "Dr.",
                        TextColor = Color.White,
                        VerticalTextAlignment = TextAlignment.Center
                    },
                    physicianNameLabel
                }
            };
            Grid.SetRow(physicianStack, 1);
            headerContent.Children.Add(physicianStack);

            // Phone
            var phoneLabel = new Label
            {
                FontFamily = GetResource<OnPlatform<string>>("MediumFont"),
                FontSize = GetResource<double>("HeaderFontSize"),
                TextColor = GetResource<Color>("GrayColor"),
                VerticalTextAlignment = TextAlignment.Center
            };
            phoneLabel.SetBinding(Label.TextProperty, "Prescription.PhysicianPhoneNo");
            var callIconLabel = new Label
            {
                FontSize = GetResource<double>("HeaderFontSize"),
                HorizontalTextAlignment = TextAlignment.Center,
                Style = GetResource<Style>("IconLabelStyle"),
                Text = GetResource<string>("CallIcon"),
                TextColor = GetResource<Color>("GrayColor"),
                VerticalTextAlignment = TextAlignment.Center
            };
            var phoneFrame = new Frame
            {
                Padding = new Thickness(8, 0, 8, 0),
                BackgroundColor = Color.White,
                CornerRadius = 13,
                VerticalOptions = LayoutOptions.Center,
                Content = new StackLayout
                {
                    Margin = new Thickness(0),
                    Padding = new Thickness(0),
                    Orientation = StackOrientation.Horizontal,
                    VerticalOptions = LayoutOptions.Center,
                    Children = { phoneLabel, callIconLabel }
                }
            };
            var callTap = new TapGestureRecognizer();
            callTap.SetBinding(TapGestureRecognizer.CommandProperty, "CallCommand");
            phoneFrame.GestureRecognizers.Add(callTap);
            var phoneStack = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children =
                {
                    new Label
                    {
                        FontFamily = GetResource<OnPlatform<string>>("LightFont"),
                        Text = "Tel:",
                        TextColor = Color.White,
                        VerticalTextAlignment = TextAlignment.Center
                    },
                    phoneFrame
                }
            };
            Grid.SetRow(phoneStack, 2);
            headerContent.Children.Add(phoneStack);

            // Insurance house / contract
            var insuranceHouseLabel = new Label
            {
                FontFamily = GetResource<OnPlatform<string>>("MediumFont"),
                TextColor = Color.White,
                VerticalTextAlignment = TextAlignment.Center
            };
            insuranceHouseLabel.SetBinding(Label.TextProperty, "Prescription.PhysicianInsuranceHouse");
            var contractLabel = new Label
            {
                FontFamily = GetResource<OnPlatform<string>>("MediumFont"),
                TextColor = Color.White,
                VerticalTextAlignment = TextAlignment.Center
            };
            contractLabel.SetBinding(Label.TextProperty, "Prescription.PhysicianContract");
            var contractStack = new StackLayout
            {
                InputTransparent = true,
                Orientation = StackOrientation.Horizontal,
                Children =
                {
                    new Label
                    {
                        FontFamily = GetResource<OnPlatform<string>>("LightFont"),
                        Text = TextResource.PhysicianCasContract,
                        TextColor = Color.White,
                        VerticalTextAlignment = TextAlignment.Center
                    },
                    insuranceHouseLabel,
                    new Label
                    {
                        FontFamily = GetResource<OnPlatform<string>>("MediumFont"),
                        Text = "/",
                        TextColor = Color.White,
                        VerticalTextAlignment = TextAlignment.Center
                    },
                    contractLabel
                }
            };
            Grid.SetRow(contractStack, 3);
            headerContent.Children.Add(contractStack);

            // Tax code / stencil
            var taxCodeLabel = new Label
            {
                FontFamily = GetResource<OnPlatform<string>>("MediumFont"),
                TextColor = Color.White,
                VerticalTextAlignment = TextAlignment.Center
            };
            taxCodeLabel.SetBinding(Label.TextProperty, "Prescription.PhysicianTaxCode");
            var stencilLabel = new Label
            {
                FontFamily = GetResource<OnPlatform<string>>("MediumFont"),
                TextColor = Color.White,
                VerticalTextAlignment = TextAlignment.Center
            };
            stencilLabel.SetBinding(Label.TextProperty, "Prescription.PhysicianStencil");
            var taxCodeStack = new StackLayout
            {
                InputTransparent = true,
                Orientation = StackOrientation.Horizontal,
                Children =
                {
                    new Label
                    {
                        FontFamily = GetResource<OnPlatform<string>>("LightFont"),
                        Text = TextResource.PhysicianTaxCodeStencil,
                        TextColor = Color.White,
                        VerticalTextAlignment = TextAlignment.Center
                    },
                    taxCodeLabel,
                    new Label
                    {
                        FontFamily = GetResource<OnPlatform<string>>("MediumFont"),
                        Text = "/",
                        TextColor = Color.White,
                        VerticalTextAlignment = TextAlignment.Center
                    },
                    stencilLabel
                }
            };
            Grid.SetRow(taxCodeStack, 4);
            headerContent.Children.Add(taxCodeStack);

            // Source
            var sourceLabel = new Label
            {
                FontFamily = GetResource<OnPlatform<string>>("MediumFont"),
                TextColor = GetResource<Color>("GrayColor"),
                VerticalTextAlignment = TextAlignment.Center
            };
            sourceLabel.SetBinding(Label.TextProperty, "Prescription.Source");
            var sourceFrame = new Frame
            {
                BackgroundColor = Color.White,
                CornerRadius = 13,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                Content = new StackLayout
                {
                    Padding = new Thickness(8, 0, 8, 0),
                    Orientation = StackOrientation.Horizontal,
                    Spacing = 5,
                    Children =
                    {
                        new Label
                        {
                            FontSize = GetResource<double>("HeaderFontSize"),
                            Style = GetResource<Style>("IconLabelStyle"),
                            Text = GetResource<string>("OkIcon"),
                            TextColor = GetResource<Color>("GreenColor"),
                            VerticalTextAlignment = TextAlignment.Center
                        },
                        sourceLabel
                    }
                }
            };
            Grid.SetRow(sourceFrame, 5);
            headerContent.Children.Add(sourceFrame);

            // QR code
            ImageButtonQr = new ImageButton
            {
                Aspect = Aspect.AspectFit,
                BackgroundColor = Color.Transparent,
                HeightRequest = 60,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                Source = "qr.png",
                VerticalOptions = LayoutOptions.EndAndExpand,
                WidthRequest = 60
            };
            ImageButtonQr.SetBinding(ImageButton.CommandProperty, "NavigateToPdfPageCommand");
            Grid.SetRow(ImageButtonQr, 2);
            Grid.SetRowSpan(ImageButtonQr, 4);
            headerContent.Children.Add(ImageButtonQr);

            headerBackground.Children.Add(headerContent);
            headerFrame.Content = headerBackground;
            header.Content = headerFrame;
            rootGrid.Children.Add(header);

            Content = rootGrid;
        }

        #endregion
    }
}
