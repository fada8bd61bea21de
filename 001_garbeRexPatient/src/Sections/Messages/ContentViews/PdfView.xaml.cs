/*
 * Shows a PDF viewer declared in XAML, and Dispose unloads it only when a document stream is
 * loaded.
 */
using System;
using garbeRex.Patient.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace garbeRex.Patient.Sections.Messages.ContentViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PdfView : ContentView
    {
        #region Constructor
        public PdfView()
        {
            // Builds the XAML tree, which assigns pdfViewerControl.
            InitializeComponent();
        }
        #endregion

        #region Public Method
        public void Dispose()
        {
            // Exceptions go to AppCenter.Current.LogException and are not rethrown.
            try
            {
                // Skips Unload when no document was ever loaded.
                if(pdfViewerControl != null && pdfViewerControl.InputFileStream != null)
                {
                    pdfViewerControl.Unload();
                }
            }
            catch (Exception ex) { AppCenter.Current.LogException(ex); }
        }
        #endregion
    }
}
