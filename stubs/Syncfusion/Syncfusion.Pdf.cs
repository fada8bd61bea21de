// Stand-in for Syncfusion.Pdf: a new PDF document with its page settings, pages, imported pages and
// merging, written through PDFsharp. Page graphics draw in the client area (the page less its margins).
using System;
using System.Collections.Generic;
using System.IO;
using PdfSharp.Drawing;
using Syncfusion.Drawing;
using Syncfusion.Pdf.Graphics;
using Syncfusion.Pdf.Parsing;
using SharpDocument = PdfSharp.Pdf.PdfDocument;
using SharpPage = PdfSharp.Pdf.PdfPage;

namespace Syncfusion.Pdf
{
    public enum PdfCompressionLevel
    {
        None,
        BestSpeed,
        BelowNormal,
        Normal,
        AboveNormal,
        Best
    }

    public enum PdfPageOrientation
    {
        Portrait,
        Landscape
    }

    public static class PdfPageSize
    {
        public static readonly SizeF A4 = new SizeF(595, 842);
    }

    public class PdfPageSettings
    {
        /// <summary>
        /// Every side of a new page keeps this margin out of its client area.
        /// </summary>
        internal const float Margin = 40;

        public SizeF Size { get; set; } = PdfPageSize.A4;

        public PdfPageOrientation Orientation { get; set; } = PdfPageOrientation.Portrait;
    }

    public class PdfMergeOptions
    {
        public bool OptimizeResources { get; set; }
    }

    public class PdfDocument : IDisposable
    {
        readonly SharpDocument _document = new SharpDocument();
        readonly List<PdfPage> _pages = new List<PdfPage>();

        public PdfDocument()
        {
            Pages = new PdfPageCollection(this);
        }

        public PdfPageCollection Pages { get; }

        public PdfPageSettings PageSettings { get; } = new PdfPageSettings();

        public PdfCompressionLevel Compression { get; set; } = PdfCompressionLevel.Normal;

        public bool EnableMemoryOptimization { get; set; }

        /// <summary>
        /// Adds a copy of the page of the loaded document at pageIndex.
        /// </summary>
        public void ImportPage(PdfLoadedDocument loadedDocument, int pageIndex)
        {
            _document.AddPage(loadedDocument.Document.Pages[pageIndex]);
        }

        /// <summary>
        /// Adds every page of each source PDF, in order, to the destination document.
        /// </summary>
        public static PdfDocument Merge(PdfDocument destination, PdfMergeOptions options, params Stream[] sourceDocuments)
        {
            foreach (var source in sourceDocuments)
            {
                using (var loaded = new PdfLoadedDocument(source))
                {
                    for (int pageIndex = 0; pageIndex < loaded.PageCount; pageIndex++)
                        destination.ImportPage(loaded, pageIndex);
                }
            }
            return destination;
        }

        /// <summary>
        /// Writes the document to the stream, which stays open.
        /// </summary>
        public void Save(Stream stream)
        {
            foreach (var page in _pages)
                page.Graphics.Close();
            _document.Options.CompressContentStreams = Compression != PdfCompressionLevel.None;
            _document.Options.NoCompression = Compression == PdfCompressionLevel.None;
            _document.Save(stream, false);
        }

        public void Close() => Dispose();

        public void Dispose() => _document.Dispose();

        internal PdfPage AddPage()
        {
            var size = PageSettings.Size;
            bool landscape = PageSettings.Orientation == PdfPageOrientation.Landscape;
            SharpPage page = _document.AddPage();
            page.Width = XUnit.FromPoint(landscape ? Math.Max(size.Width, size.Height) : Math.Min(size.Width, size.Height));
            page.Height = XUnit.FromPoint(landscape ? Math.Min(size.Width, size.Height) : Math.Max(size.Width, size.Height));

            var result = new PdfPage(page);
            _pages.Add(result);
            return result;
        }
    }

    public class PdfPageCollection
    {
        readonly PdfDocument _document;

        internal PdfPageCollection(PdfDocument document) => _document = document;

        public PdfPage Add() => _document.AddPage();
    }

    /// <summary>
    /// A page of a new document.
    /// </summary>
    public class PdfPage
    {
        readonly SharpPage _page;

        internal PdfPage(SharpPage page)
        {
            _page = page;
            Graphics = new PdfGraphics(() =>
            {
                var graphics = XGraphics.FromPdfPage(_page);
                graphics.TranslateTransform(PdfPageSettings.Margin, PdfPageSettings.Margin);
                return graphics;
            });
        }

        public PdfGraphics Graphics { get; }

        public SizeF GetClientSize() => new SizeF(
            (float)_page.Width.Point - 2 * PdfPageSettings.Margin,
            (float)_page.Height.Point - 2 * PdfPageSettings.Margin);
    }

    /// <summary>
    /// A page of a loaded document. It is a source only: its graphics keep their state, but what is
    /// drawn on it is not written back, since a loaded document is never saved here.
    /// </summary>
    public class PdfPageBase
    {
        readonly byte[] _documentData;
        readonly int _pageIndex;

        internal PdfPageBase(byte[] documentData, SharpPage page, int pageIndex)
        {
            _documentData = documentData;
            _pageIndex = pageIndex;
            Size = new SizeF((float)page.Width.Point, (float)page.Height.Point);
        }

        public SizeF Size { get; }

        public PdfGraphics Graphics { get; } = new PdfGraphics(null);

        public PdfTemplate CreateTemplate() => new PdfTemplate(_documentData, _pageIndex + 1, Size);
    }
}
