/*
 * Prints PDF bytes or image bytes through the Android print framework from the current activity.
 * PDFs go to PrintManager with a CustomPrintDocumentAdapter that writes the bytes unchanged to the
 * print output. Images are decoded to a bitmap and printed with AndroidX PrintHelper, scaled to
 * fit the page. Both jobs are named "Print".
 */
using System;
using Android.Graphics;
using Android.Print;
using AndroidX.Print;
using garbeRex.Patient.DependencyServices;
using garbeRex.Patient.Droid.Services;
using Java.IO;
using Plugin.CurrentActivity;
using Xamarin.Forms;

[assembly: Dependency(typeof(PrintService))]

namespace garbeRex.Patient.Droid.Services
{
    public class PrintService : IPrintService
    {
        public void PrintPdf(byte[] fileData)
        {
            var printManager = (PrintManager)CrossCurrentActivity.Current.Activity.GetSystemService(Android.Content.Context.PrintService);
            var printDocumentAdapter = new CustomPrintDocumentAdapter(fileData);

            // The print framework then calls the adapter's OnLayout and OnWrite.
            printManager.Print("Print", printDocumentAdapter, null);
        }

        public async void PrintImage(byte[] fileData)
        {
            PrintHelper photoPrinter = new PrintHelper(CrossCurrentActivity.Current.Activity);
            // Fit scales the whole image onto the page without cropping.
            photoPrinter.ScaleMode = PrintHelper.ScaleModeFit;

            // Decoding runs asynchronously, so printing starts only after the bitmap is ready.
            var bitmap = await BitmapFactory.DecodeByteArrayAsync(fileData, 0, fileData.Length);
            photoPrinter.PrintBitmap("Print", bitmap);
        }
    }

    /// <summary>
    /// Passes a finished PDF through as it is, with no page layout or rendering of its own.
    /// </summary>
    public class CustomPrintDocumentAdapter : PrintDocumentAdapter
    {
        private byte[] _fileData;

        public CustomPrintDocumentAdapter(byte[] fileData)
        {
            _fileData = fileData;
        }

        public override void OnLayout(PrintAttributes oldAttributes, PrintAttributes newAttributes, Android.OS.CancellationSignal cancellationSignal, LayoutResultCallback callback, Android.OS.Bundle extras)
        {
            if (cancellationSignal.IsCanceled)
            {
                callback.OnLayoutCancelled();
                return;
            }

            PrintDocumentInfo.Builder builder = new PrintDocumentInfo.Builder("Print");
            builder.SetContentType(PrintContentType.Document);
            // The page count is left unknown because the PDF bytes are not parsed.
            builder.SetPageCount(PrintDocumentInfo.PageCountUnknown);

            PrintDocumentInfo info = builder.Build();
            // The second argument tells the framework whether the content changed, which here is
            // true whenever the new print attributes differ from the old ones.
            callback.OnLayoutFinished(info, !newAttributes.Equals(oldAttributes));
        }

        public override void OnWrite(PageRange[] pages, Android.OS.ParcelFileDescriptor destination, Android.OS.CancellationSignal cancellationSignal, WriteResultCallback callback)
        {
            InputStream input = null;
            OutputStream output = null;

            try
            {
                input = new ByteArrayInputStream(_fileData);
                output = new FileOutputStream(destination.FileDescriptor);

                byte[] buf = new byte[8192];
                int bytesRead;

                // Copies in 8 KB chunks and stops early when the job is cancelled.
                while ((bytesRead = input.Read(buf)) > 0 && !cancellationSignal.IsCanceled)
                {
                    output.Write(buf, 0, bytesRead);
                }

                if (cancellationSignal.IsCanceled)
                {
                    callback.OnWriteCancelled();
                }
                else
                {
                    // The whole document is written, so all pages are reported whatever range was
                    // requested.
                    callback.OnWriteFinished(new PageRange[] { PageRange.AllPages });
                }
            }
            catch (Exception ex)
            {
                callback.OnWriteFailed(ex.Message);
            }
            finally
            {
                // Errors while closing are swallowed, including those from a stream that was never
                // opened because an earlier step threw.
                try
                {
                    input.Close();
                    output.Close();
                }
                catch { }
            }
        }
    }
}
