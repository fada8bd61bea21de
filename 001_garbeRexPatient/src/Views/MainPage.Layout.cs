/*
 * Builds the main page in code: a header bar above four dashboard tiles and a feed list.
 */
using FFImageLoading.Forms;
using garbeRex.Patient.ContentViews;
using garbeRex.Patient.Converters;
using garbeRex.Patient.Effects;
using Xamarin.Forms;

namespace garbeRex.Patient.Views
{
    public partial class MainPage : ContentPage
    {
        /// <summary>
        /// Page resources are filled first because later steps read the converter and item template
        /// from them.
        /// </summary>
        private void InitializeComponent()
        {
            DataTemplate feedItemTemplate = CreateFeedItemTemplate();
            ResourceDictionary dictionary = new ResourceDictionary();
            Resources = dictionary;
            dictionary.Add("FeedItemTemplate", feedItemTemplate);
            dictionary.Add("NullToVisible", new NullToVisibleConverter());
            AutomationId = "MainPageAutomationId";
            BackgroundColor = Color.White;

            ResourceDictionary appResources = Application.Current.Resources;

            Grid parentGrid = new Grid();
            parentGrid.SetDynamicResource(Xamarin.Forms.Layout.PaddingProperty, "SafeAreaInsets");
            parentGrid.Effects.Add(new GradientEffect
            {
                GradientColors = (Color[])appResources["BackgroundGradientColors"],
                Opacity = 0.11f
            });
            parentGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(50, GridUnitType.Absolute) });
            parentGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });

            Grid bgGrid = new Grid();
            Grid.SetRow(bgGrid, 0);
            bgGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            bgGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            bgGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

            Button sidemenuButton = new Button
            {
                HeightRequest = 48.0,
                WidthRequest = 48.0,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(-8, 0, 0, 0),
                Padding = new Thickness(0),
                AutomationId = "MainPageMenuButtonAutomationId",
                BackgroundColor = Color.Transparent
            };
            sidemenuButton.SetBinding(Button.CommandProperty, "NavigateToMenuPageCommand");
            sidemenuButton.FontFamily = (OnPlatform<string>)appResources["IconsFontGarbeRex"];
            sidemenuButton.FontSize = (double)appResources["IconFontSize"];
            sidemenuButton.Text = (string)appResources["MenuIcon"];
            sidemenuButton.TextColor = (Color)appResources["TextColor"];
            bgGrid.Children.Add(sidemenuButton);

            Label patientNameLabel = new Label
            {
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.End,
                VerticalTextAlignment = TextAlignment.Center
            };
            Grid.SetColumn(patientNameLabel, 1);
            patientNameLabel.FontFamily = (OnPlatform<string>)appResources["MediumFont"];
            patientNameLabel.FontSize = 13;
            patientNameLabel.SetBinding(Label.TextProperty, "PatientFullName", BindingMode.OneWay);
            bgGrid.Children.Add(patientNameLabel);

            Button loginButton = new Button
            {
                HeightRequest = 48.0,
                WidthRequest = 48.0,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(0),
                Padding = new Thickness(0),
                AutomationId = "MainPageLoginButtonAutomationId",
                BackgroundColor = Color.White
            };
            Grid.SetColumn(loginButton, 2);
            loginButton.SetBinding(Button.CommandProperty, "NavigateToLoginPageCommand");
            loginButton.CornerRadius = 10;
            loginButton.FontFamily = (OnPlatform<string>)appResources["IconsFontGarbeRex"];
            loginButton.FontSize = (double)appResources["IconFontSize"];
            loginButton.Text = (string)appResources["UserIcon"];
            loginButton.TextColor = (Color)appResources["TextColor"];
            bgGrid.Children.Add(loginButton);

            Frame userProfileImageWrapper = new Frame
            {
                HeightRequest = 48.0,
                WidthRequest = 48.0,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(0),
                Padding = new Thickness(0),
                CornerRadius = 10f
            };
            Grid.SetColumn(userProfileImageWrapper, 2);
            userProfileImageWrapper.SetBinding(VisualElement.IsVisibleProperty,
                new Binding("PatientPhoto", BindingMode.OneWay, (IValueConverter)dictionary["NullToVisible"]));

            CachedImage userProfileImage = new CachedImage
            {
                HeightRequest = 48.0,
                WidthRequest = 48.0,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                Aspect = Aspect.AspectFill,
                DownsampleHeight = 100.0,
                InputTransparent = true
            };
            userProfileImage.SetBinding(CachedImage.SourceProperty, "PatientPhoto", BindingMode.OneWay);
            userProfileImageWrapper.Content = userProfileImage;
            bgGrid.Children.Add(userProfileImageWrapper);

            parentGrid.Children.Add(bgGrid);

            Grid contentGrid = new Grid
            {
                ColumnSpacing = 20.0,
                RowSpacing = 20.0
            };
            Grid.SetRow(contentGrid, 1);
            contentGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(150, GridUnitType.Absolute) });
            contentGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(150, GridUnitType.Absolute) });
            contentGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            contentGrid.ColumnDefinitions.Add(new ColumnDefinition());
            contentGrid.ColumnDefinitions.Add(new ColumnDefinition());

            ListView feedListView = new ListView(ListViewCachingStrategy.RecycleElement)
            {
                Margin = new Thickness(-20, -75, -20, 0),
                BackgroundColor = Color.Transparent,
                HasUnevenRows = true
            };
            Grid.SetRow(feedListView, 2);
            Grid.SetColumn(feedListView, 0);
            Grid.SetColumnSpan(feedListView, 2);
            feedListView.ItemTemplate = (DataTemplate)dictionary["FeedItemTemplate"];
            feedListView.SetBinding(ItemsView<Cell>.ItemsSourceProperty, "FeedItems");
            feedListView.SelectionMode = ListViewSelectionMode.None;
            feedListView.SeparatorVisibility = SeparatorVisibility.None;
            feedListView.Header = new Grid { HeightRequest = 75.0 };
            contentGrid.Children.Add(feedListView);

            AppointmentsMenuItem dashboardAppointmentsMenuItem = new AppointmentsMenuItem();
            Grid.SetRow(dashboardAppointmentsMenuItem, 0);
            Grid.SetColumn(dashboardAppointmentsMenuItem, 0);
            contentGrid.Children.Add(dashboardAppointmentsMenuItem);

            InvestigationsMenuItem dashboardInvestigationsMenuItem = new InvestigationsMenuItem();
            Grid.SetRow(dashboardInvestigationsMenuItem, 0);
            Grid.SetColumn(dashboardInvestigationsMenuItem, 1);
            contentGrid.Children.Add(dashboardInvestigationsMenuItem);

            DocumentsMenuItem dashboardDocumentsMenuItem = new DocumentsMenuItem();
            Grid.SetRow(dashboardDocumentsMenuItem, 1);
            Grid.SetColumn(dashboardDocumentsMenuItem, 1);
            contentGrid.Children.Add(dashboardDocumentsMenuItem);

            PrescriptionsMenuItem dashboardPrescriptionsMenuItem = new PrescriptionsMenuItem();
            Grid.SetRow(dashboardPrescriptionsMenuItem, 1);
            Grid.SetColumn(dashboardPrescriptionsMenuItem, 0);
            contentGrid.Children.Add(dashboardPrescriptionsMenuItem);

            parentGrid.Children.Add(contentGrid);

            Content = parentGrid;
        }
    }
}
