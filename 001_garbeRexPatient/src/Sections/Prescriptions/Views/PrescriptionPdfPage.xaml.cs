/*
 * Shows a prescription PDF in a page without a navigation bar, backed by a view model built from a
 * prescription id. Appearing calls the view model's OnNavigatedTo. When the page's Parent becomes
 * null, the viewer is unloaded and then the view model's OnDisposed runs. On iOS phones, zoom and
 * scroll are reset each time a document loads.
 */
using System.Runtime.CompilerServices;
using garbeRex.Patient.Sections.Prescriptions.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace garbeRex.Patient.Sections.Prescriptions.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PrescriptionPdfPage : ContentPage
    {
        private PrescriptionPdfPageViewModel _vm;
        public PrescriptionPdfPage()
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
            PdfViewerControl.DocumentLoaded += PdfViewerControl_DocumentLoaded;
        }
       
        public PrescriptionPdfPage(long prescriptionId) : this()
        {
            // OnAppearing and Dispose both use the view model created here.
            BindingContext = _vm = new PrescriptionPdfPageViewModel(prescriptionId);
        }
        private void PdfViewerControl_DocumentLoaded(object sender, System.EventArgs args)
        {
            if (DeviceInfo.Platform == DevicePlatform.iOS &&
                DeviceInfo.Idiom == DeviceIdiom.Phone)
            {
                // These run in the DocumentLoaded handler, so they apply after each document
                // finishes loading.
                PdfViewerControl.ZoomPercentage = 57;
                PdfViewerControl.VerticalOffset = 0;
                PdfViewerControl.HorizontalOffset = 0;
            }
        }
        
        protected override void OnAppearing()
        {
            base.OnAppearing();
            _vm.OnNavigatedTo();
            
        }
        protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            // Losing the parent is the only teardown trigger here.
            if (propertyName == nameof(Parent) && Parent == null)
            {
                Dispose();
            }

        }
        private void Dispose()
        {
            UnloadPdfViewer();
            _vm.OnDisposed();
        }
        private void UnloadPdfViewer()
        {
            try
            {
                if (PdfViewerControl != null)
                {
                    PdfViewerControl.DocumentLoaded -= PdfViewerControl_DocumentLoaded;
                    // Unload is skipped when no input stream was ever set.
                    if (!(PdfViewerControl.InputFileStream is null))
                    {
                        PdfViewerControl.Unload();
                    }
                }
            }
            catch (System.Exception e)
            {
                // Unload errors are logged and not rethrown, so Dispose still reaches the view
                // model's OnDisposed.
                Services.AppCenter.Current.LogException(e);
            }
        }
    }
}
