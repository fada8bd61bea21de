/*
 * Builds the help screen in code: a carousel of HelpItemView slides bound to
 * HelpPageViewModel.Items and Position. The back button and a transparent spacer share the top
 * row, and exactly one of them shows, depending on CanNavigateBack. The constructor creates the
 * view model, and each OnAppearing hands it the back flag and starts it.
 */
using garbeRex.Patient.Converters;
using garbeRex.Patient.ViewModels;
using Xamarin.Forms;

namespace garbeRex.Patient.Views
{
    public partial class HelpPage : ContentPage
    {
        private HelpPageViewModel _vm;
        /// <summary>
        /// Stays false with the parameterless constructor, so the back button is hidden and the
        /// spacer shows.
        /// </summary>
        private bool _canNavigateBack;
        private CarouselView carousel;

        public HelpPage()
        {
            InitializeComponent();

            NavigationPage.SetHasNavigationBar(this, false);

            BindingContext = _vm = new HelpPageViewModel();
        }

        public HelpPage(bool canNavigateBack) : this()
        {
            // This runs after the chained parameterless constructor, so the view model already
            // exists when the flag is stored.
            _canNavigateBack = canNavigateBack;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Copy the flag before OnNavigatedTo so the view model already sees it when it runs.
            _vm.CanNavigateBack = _canNavigateBack;
            _vm.OnNavigatedTo();
        }

        private void InitializeComponent()
        {
            var inverseBool = new InverseBoolConverter();
            Resources = new ResourceDictionary
            {
                { "inverseBool", inverseBool }
            };

            AutomationId = "HelpPageAutomationId";
            BackgroundColor = Color.White;

            var grid = new Grid { RowSpacing = 0 };
            grid.SetDynamicResource(Xamarin.Forms.Layout.PaddingProperty, "SafeAreaInsets");
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

            carousel = new CarouselView
            {
                Margin = new Thickness(-20, -100, -20, -20),
                AutomationId = "HelpPageCarouselAutomationId"
            };
            Grid.SetRow(carousel, 1);
            carousel.SetBinding(ItemsView.ItemsSourceProperty, nameof(HelpPageViewModel.Items));
            carousel.SetBinding(CarouselView.PositionProperty, nameof(HelpPageViewModel.Position));
            carousel.ItemTemplate = new DataTemplate(LoadHelpItemTemplate);
            grid.Children.Add(carousel);

            var navigateBackButton = new Button
            {
                Style = (Style)Application.Current.Resources["NavigateBackButtonStyle"],
                HeightRequest = 50,
                WidthRequest = 50,
                Margin = new Thickness(-9, 0, 0, 0),
                AutomationId = "HelpPageNavigateBackButtonAutomationId"
            };
            navigateBackButton.SetBinding(IsVisibleProperty, nameof(HelpPageViewModel.CanNavigateBack));
            grid.Children.Add(navigateBackButton);

            var spacerButton = new Button
            {
                HeightRequest = 20,
                BackgroundColor = Color.Transparent
            };
            spacerButton.SetBinding(IsVisibleProperty, new Binding(nameof(HelpPageViewModel.CanNavigateBack), converter: inverseBool));
            grid.Children.Add(spacerButton);

            Content = grid;
        }

        /// <summary>
        /// Creates the view of one carousel slide.
        /// </summary>
        private object LoadHelpItemTemplate()
        {
            // Each slide gets a new view, whose binding context is the carousel item it shows.
            return new HelpItemView();
        }
    }
}
