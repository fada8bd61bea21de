using System;
using garbeRex.Patient.Business.Helpers;
using garbeRex.Patient.Business.Events;
using garbeRex.Patient.Business.Translations;
using garbeRex.Patient.Sections.Documents.ViewModels;
using garbeRex.Patient.Sections.Documents.Models;
using garbeRex.Patient.Business.IO;
using System.IO;
using Syncfusion.SfPdfViewer.XForms;
using garbeRex.Patient.Sections.PatientRecords.Views;
using System.Threading.Tasks;
using Plugin.FirebasePushNotification;
using Newtonsoft.Json;
using garbeRex.Patient.Controls;
using FFImageLoading.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace garbeRex.Patient.Sections.Documents.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddDocumentPage : ContentPage
    {
        public AddDocumentPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Each read builds a new template, and the template calls CreateFileItemView for every
        /// list item.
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

            // Added after the button into the same grid cell, so the thumbnail draws over it.
            // InputTransparent passes taps through to the button beneath, and downsampling decodes
            // at most 100 high, twice the 50 frame.
            var image = new CachedImage
            {
                Aspect = Aspect.AspectFill,
                BackgroundColor = Color.Transparent,
                DownsampleHeight = 100d,
                InputTransparent = true
            };
            image.SetBinding(CachedImage.SourceProperty, "ImageSource");
            grid.Children.Add(image);

            frame.Content = grid;
            return frame;
        }

        /// <summary>
        /// Page resources win over application resources. A key missing from both makes the
        /// application indexer throw.
        /// </summary>
        private object GetStaticResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out object value))
                return value;
            return Application.Current.Resources[key];
        }

        private async void BtnAdd_OnClicked(object sender, EventArgs e)
        {
            DependencyService.Get<ICommonService>().OpenCamera();

            // The camera result comes back through the messaging center, not from OpenCamera
            // itself.
            MessagingCenter.Subscribe<CommonEvents, string>(this, CommonEvents.AfterOpenCameraEvent, async (s,
                path) => { await SetImage(path); });

            MessagingCenter.Subscribe<CommonEvents>(this, CommonEvents.OpenGalleryEvent, async (s) =>
            {
                string path = DependencyService.Get<ICommonService>().GetImagePath();
                await SetImage(path);
            });
        }

        private async Task SetImage(string path)
        {
            // The modal is popped before the path is checked, so it closes even when no file came
            // back.
            await Navigation.PopModalAsync();
            // An empty or whitespace path adds nothing to the list.
            if (!path.IsNullOrEmptyOrWhitespace())
            {
                FileModel model = new FileModel()
                {
                    FullPath = path,
                    FileName = Path.GetFileName(path)
                };
                // The file goes to the shared list view model instance, not to a model on this
                // page.
                DocumentsListViewModel.Instance.AddFile(model);
            }
        }
    }
}
