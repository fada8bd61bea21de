/*
 * Shows a PDF viewer page for a given document, with its navigation bar hidden and a view model
 * built from that document as binding context. Appearing forwards to the view model's
 * OnNavigatedTo; once the page's Parent becomes null, the viewer control is unloaded and then the
 * view model's OnDisposed runs.
 */
using garbeRex.Patient.Business.Models;
using System;
using System.Runtime.CompilerServices;
using garbeRex.Patient.Services;
using garbeRex.Patient.Sections.Documents.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Plugin.FirebasePushNotification;

namespace garbeRex.Patient.Sections.Documents.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PdfViewerPage : ContentPage
    {
        private PdfViewerPageViewModel _vm;
        public PdfViewerPage(Document document)
        {
            InitializeComponent();

            NavigationPage.SetHasNavigationBar(this, false);

            BindingContext = _vm = new PdfViewerPageViewModel(document);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            _vm.OnNavigatedTo();
        }

        protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            // Cleanup runs only when Parent changes to null, meaning the page was detached; other
            // property changes pass through untouched.
            if (propertyName == "Parent" && Parent == null)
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
                // Unload is called only if a stream was loaded, so a viewer that never received a
                // file is skipped.
                if (pdfViewerControl != null && pdfViewerControl.InputFileStream != null)
                {
                    pdfViewerControl.Unload();
                }
            }
            catch (Exception ex)
            {
                // Errors are logged, not rethrown, so Dispose still goes on to call
                // _vm.OnDisposed.
                AppCenter.Current.LogException(ex);
            }
        }
    }
}
