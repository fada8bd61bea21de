// Stand-in for Android.Print and AndroidX.Print: the device's print service. A print job runs the
// app's document adapter (layout, then write into the device's print spool under the device dir)
// and prints one line of what went to the printer.
using System;
using System.IO;

namespace Android.Print
{
    public class PrintAttributes : Java.Lang.Object
    {
    }

    public enum PrintContentType
    {
        Document = 0,
        Photo = 1
    }

    public class PageRange : Java.Lang.Object
    {
        public static readonly PageRange AllPages = new PageRange();
    }

    public class PrintDocumentInfo : Java.Lang.Object
    {
        public const int PageCountUnknown = -1;

        PrintDocumentInfo(string name, PrintContentType contentType, int pageCount)
        {
            Name = name;
            ContentType = contentType;
            PageCount = pageCount;
        }

        public string Name { get; }

        public PrintContentType ContentType { get; }

        public int PageCount { get; }

        public class Builder : Java.Lang.Object
        {
            readonly string _name;
            PrintContentType _contentType;
            int _pageCount = PageCountUnknown;

            public Builder(string name) => _name = name;

            public Builder SetContentType(PrintContentType type)
            {
                _contentType = type;
                return this;
            }

            public Builder SetPageCount(int pageCount)
            {
                _pageCount = pageCount;
                return this;
            }

            public PrintDocumentInfo Build() => new PrintDocumentInfo(_name, _contentType, _pageCount);
        }
    }

    public abstract class PrintDocumentAdapter : Java.Lang.Object
    {
        public abstract void OnLayout(PrintAttributes oldAttributes, PrintAttributes newAttributes, Android.OS.CancellationSignal cancellationSignal, LayoutResultCallback callback, Android.OS.Bundle extras);

        public abstract void OnWrite(PageRange[] pages, Android.OS.ParcelFileDescriptor destination, Android.OS.CancellationSignal cancellationSignal, WriteResultCallback callback);

        public class LayoutResultCallback : Java.Lang.Object
        {
            internal PrintDocumentInfo Info { get; private set; }

            internal bool Cancelled { get; private set; }

            public virtual void OnLayoutFinished(PrintDocumentInfo info, bool changed) => Info = info;

            public virtual void OnLayoutCancelled() => Cancelled = true;
        }

        public class WriteResultCallback : Java.Lang.Object
        {
            internal string Outcome { get; private set; }

            public virtual void OnWriteFinished(PageRange[] pages) => Outcome = "written";

            public virtual void OnWriteCancelled() => Outcome = "cancelled";

            public virtual void OnWriteFailed(string error) => Outcome = "failed: " + error;
        }
    }

    public class PrintManager : Java.Lang.Object
    {
        internal static PrintManager Device { get; } = new PrintManager();

        /// <summary>Lays the document out, writes it into the spool and prints what the printer got.</summary>
        public void Print(string printJobName, PrintDocumentAdapter documentAdapter, PrintAttributes attributes)
        {
            var signal = new Android.OS.CancellationSignal();
            var layout = new PrintDocumentAdapter.LayoutResultCallback();
            var newAttributes = attributes ?? new PrintAttributes();
            // Layout and write run at once on the caller's thread here, with no old attributes or
            // extras; Android calls the adapter later through the print service.
            documentAdapter.OnLayout(null, newAttributes, signal, layout, null);
            if (layout.Cancelled)
            {
                Console.WriteLine($"[device] print {printJobName}: cancelled");
                return;
            }

            // Writing follows even when the adapter never reported layout finished; Android waits
            // for the layout callback before writing.
            var spool = Spool(printJobName + ".pdf");
            var write = new PrintDocumentAdapter.WriteResultCallback();
            documentAdapter.OnWrite(new[] { PageRange.AllPages }, new Android.OS.ParcelFileDescriptor(spool), signal, write);
            var size = File.Exists(spool) ? new FileInfo(spool).Length : 0;
            Console.WriteLine($"[device] print {printJobName}: document {write.Outcome}, {size} bytes ({spool})");
        }

        internal static string Spool(string fileName)
        {
            var dir = Environment.GetEnvironmentVariable("GARBEREX_DEVICE_DIR");
            if (string.IsNullOrWhiteSpace(dir))
                dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "garbeRex.Patient.Device");
            dir = Path.Combine(dir, "print");
            Directory.CreateDirectory(dir);
            return Path.Combine(dir, fileName);
        }
    }
}

namespace AndroidX.Print
{
    public class PrintHelper : Java.Lang.Object
    {
        public const int ScaleModeFit = 1;
        public const int ScaleModeFill = 2;

        public PrintHelper(Android.Content.Context context) { }

        public int ScaleMode { get; set; } = ScaleModeFill;

        /// <summary>
        /// Only writes a line with the size and scale mode; Android sends the bitmap to the print
        /// service.
        /// </summary>
        public void PrintBitmap(string jobName, Android.Graphics.Bitmap bitmap) =>
            Console.WriteLine($"[device] print {jobName}: image {bitmap.Width}x{bitmap.Height} ({(ScaleMode == ScaleModeFit ? "fit" : "fill")})");
    }
}
