/*
 * Code-behind for a Xamarin.Forms page that hands its visibility changes to its view model and
 * animates a floating add button. Each appearance calls the view model's OnNavigatedTo, passing a
 * "force_refresh" parameter once when ForceRefresh is set, and each disappearance calls
 * OnNavigatedFrom. Tapping the main add button fans three secondary buttons out or folds them
 * back, with _buttonsVisible recording which state is showing.
 */
using System;
using System.Threading.Tasks;
using garbeRex.Patient.Models;
using garbeRex.Patient.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace garbeRex.Patient.Sections.Documents.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainPage : ContentPage
    {
        /// <summary>
        /// One-shot flag read at the next appearance and reset there, so later appearances do a
        /// plain navigation.
        /// </summary>
        public bool ForceRefresh { get; set; }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            if (ForceRefresh)
            {
                var navigationParameters = new NavigationParameters();
                navigationParameters.Add("force_refresh", true);

                _vm.OnNavigatedTo(navigationParameters);
                ForceRefresh = false;
            }
            else _vm.OnNavigatedTo();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            _vm.OnNavigatedFrom();
        }
        public MainPage()
        {
            InitializeComponent();
            // Hides the navigation bar for this page.
            Xamarin.Forms.NavigationPage.SetHasNavigationBar(this, false);
            // _vm and BindingContext are the same instance.
            BindingContext = _vm = new ViewModels.MainPageViewModel();
        }

        /// <summary>
        /// False at start, matching the folded state.
        /// </summary>
        private bool _buttonsVisible;
        private ViewModels.MainPageViewModel _vm;

        private async void BtnAddMain_Clicked(object sender, EventArgs e)
        {
            // Folding back: the secondary buttons fade out and return to offset (0, 0), and the
            // main button goes back to full opacity; its shadow is restored only after all
            // animations finish.
            if (_buttonsVisible)
            {
                await Task.WhenAll(
                    AddButtonMainFrame.FadeTo(1),
                    AddButtonLeftFrame.FadeTo(0), AddButtonLeftFrame.TranslateTo(0, 0, easing: Easing.CubicInOut),
                    AddButtonRightFrame.FadeTo(0), AddButtonRightFrame.TranslateTo(0, 0, easing: Easing.CubicInOut),
                    AddButtonTopFrame.FadeTo(0), AddButtonTopFrame.TranslateTo(0, 0, easing: Easing.CubicInOut)
                    );
                AddButtonMainFrame.ShadowOpacity = 0.5;
            }
            else
            {
                // Unfolding: the shadow is removed first, the main button dims to 0.3, and the
                // left, right and top buttons slide 110 units out in their directions.
                AddButtonMainFrame.ShadowOpacity = 0;
                await Task.WhenAll(
                    AddButtonMainFrame.FadeTo(0.3),
                    AddButtonLeftFrame.FadeTo(1), AddButtonLeftFrame.TranslateTo(-110, 0, easing: Easing.CubicInOut),
                    AddButtonRightFrame.FadeTo(1), AddButtonRightFrame.TranslateTo(110, 0, easing: Easing.CubicInOut),
                    AddButtonTopFrame.FadeTo(1), AddButtonTopFrame.TranslateTo(0, -110, easing: Easing.CubicInOut)
                    );
            }
            // Flipped only after the animations are awaited.
            _buttonsVisible = !_buttonsVisible;
        }
    }
}
