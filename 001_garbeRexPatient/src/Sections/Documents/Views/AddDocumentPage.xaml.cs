/*
 * Code-behind for a page where the user adds documents. It creates its view model as the binding
 * context and forwards the page's lifecycle to it: appearing, disappearing, and removal from its
 * parent. It switches between the medical and non-medical input sections and builds the tile for
 * each file in code. Files passed to the second constructor reach the view model under the
 * "shared_files" key. Each tile's add button tells the view model whether the tapped file still
 * has no image.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using garbeRex.Patient.Sections.Documents.Models;
using garbeRex.Patient.Sections.Documents.ViewModels;
using garbeRex.Patient.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System;
using FFImageLoading.Forms;

namespace garbeRex.Patient.Sections.Documents.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddDocumentPage : ContentPage
    {
        /// <summary>
        /// The same instance as BindingContext, created once in the parameterless constructor;
        /// every handler below depends on it being set.
        /// </summary>
        private AddDocumentPageViewModel _vm;

        private List<CrossShareFile> _sharedFiles;
        public AddDocumentPage()
        {
            InitializeComponent();
            // Runs after InitializeComponent so FilesLayout exists; each bound item then gets its
            // own view from CreateFileItemView.
            BindableLayout.SetItemTemplate(FilesLayout, FileItemTemplate);
            NavigationPage.SetHasNavigationBar(this, false);
            BindingContext = _vm = new AddDocumentPageViewModel();
        }

        /// <summary>
        /// Chains to this() so the view model and item template exist before the files are stored.
        /// </summary>
        public AddDocumentPage(List<CrossShareFile> files) : this()
        {
            _sharedFiles = files;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Runs on every appearance and the field is never cleared, so the same shared files
            // are handed over again each time the page reappears.
            if (_sharedFiles != null)
            {
                _vm.OnNavigatedTo(new NavigationParameters { { "shared_files", _sharedFiles } });
            }
            else
            {
                _vm.OnNavigatedTo();
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            _vm.OnNavigatedFrom();
        }

        protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            // A null Parent means the page was removed from its container; only then is the view
            // model disposed, not on plain disappearing.
            if (propertyName == nameof(Parent) && Parent == null)
            {
                _vm.OnDisposed();
            }
        }

        private void BtnAdd_OnClicked(object sender, EventArgs e)
        {
            if (sender is Button button)
            {
                if (button.BindingContext is FileModel file)
                {
                    // The button inherits the item's FileModel from the template. An empty
                    // placeholder tile gives true and shows the add buttons; a tile already
                    // showing a picture gives false.
                    _vm.AddDocumentButtonsVisible = file.ImageSource == null;
                }
            }
        }

        private void SwitchType(object sender, EventArgs e)
        {
            if (sender is Button button)
            {
                // Any button other than MedicalButton counts as non-medical.
                var medical = button == MedicalButton;

                // The chosen button becomes transparent with white text, while the other takes the
                // faded yellow look.
                if (medical)
                {
                    NonMedicalButton.BackgroundColor = (Color)App.Current.Resources["YellowColorFade"];
                    NonMedicalButton.TextColor = (Color)App.Current.Resources["YellowColor"];
                    MedicalButton.BackgroundColor = Color.Transparent;
                    MedicalButton.TextColor = Color.White;
                }
                else
                {
                    MedicalButton.BackgroundColor = (Color)App.Current.Resources["YellowColorFade"];
                    MedicalButton.TextColor = (Color)App.Current.Resources["YellowColor"];
                    NonMedicalButton.BackgroundColor = Color.Transparent;
                    NonMedicalButton.TextColor = Color.White;
                }

                MedicalGrid.IsVisible = medical;
                NotMedicalGrid.IsVisible = !medical;

                _vm.IsMedical = medical;
            }
        }

        /// <summary>
        /// Builds a new DataTemplate on each read; it is only read once, in the constructor.
        /// </summary>
        private DataTemplate FileItemTemplate => new DataTemplate(CreateFileItemView);

        private View CreateFileItemView()
        {
            var frame = new Frame
            {
                HeightRequest = 50d,
                WidthRequest = 50d,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(0d),
                Padding = new Thickness(0d),
                BackgroundColor = (Color)GetStaticResource("YellowColor"),
                CornerRadius = 15f
            };

            var grid = new Grid
            {
                Padding = new Thickness(0d)
            };

            var btnAdd = new Button
            {
                StyleId = "btnAdd",
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(8d),
                Padding = new Thickness(0d),
                BorderColor = Color.White,
                BorderRadius = 8,
                BorderWidth = 2d
            };
            btnAdd.Clicked += BtnAdd_OnClicked;
            btnAdd.FontSize = (double)GetStaticResource("HeaderFontSize");
            btnAdd.Style = (Style)GetStaticResource("IconButtonStyle");
            btnAdd.Text = (string)GetStaticResource("AddIcon");
            btnAdd.TextColor = Color.White;
            grid.Children.Add(btnAdd);

            // The image sits above the button in the same grid cell. InputTransparent lets taps
            // pass through to the button, so tapping a filled tile still raises BtnAdd_OnClicked.
            var image = new CachedImage
            {
                Aspect = Aspect.AspectFill,
                BackgroundColor = Color.Transparent,
                DownsampleHeight = 100d,
                InputTransparent = true
            };
            // Binds to the item's ImageSource. DownsampleHeight 100 keeps the decoded image small
            // for a 50-unit tile.
            image.SetBinding(CachedImage.SourceProperty, "ImageSource");
            grid.Children.Add(image);

            frame.Content = grid;
            return frame;
        }

        /// <summary>
        /// Page resources win over application resources; a key found in neither falls through to
        /// the application dictionary's indexer.
        /// </summary>
        private object GetStaticResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out object value))
                return value;
            return Application.Current.Resources[key];
        }
    }
}
