// Stand-in for Syncfusion.Pdf.Parsing: an existing PDF read from a stream through PDFsharp, whose pages
// can be imported into, or drawn on, a new document.
using System;
using System.Collections.Generic;
using System.IO;
using PdfSharp.Pdf.IO;
using SharpDocument = PdfSharp.Pdf.PdfDocument;

namespace Syncfusion.Pdf.Parsing
{
    public class PdfLoadedDocument : IDisposable
    {
        public PdfLoadedDocument(Stream file)
        {
            var data = new MemoryStream();
            file.CopyTo(data);
            var bytes = data.ToArray();
            Document = PdfReader.Open(new MemoryStream(bytes), PdfDocumentOpenMode.Import);

            var pages = new List<PdfPageBase>();
            for (int pageIndex = 0; pageIndex < Document.PageCount; pageIndex++)
                pages.Add(new PdfPageBase(bytes, Document.Pages[pageIndex], pageIndex));
            Pages = pages;
        }

        public int PageCount => Document.PageCount;

        public IReadOnlyList<PdfPageBase> Pages { get; }

        public bool EnableMemoryOptimization { get; set; }

        internal SharpDocument Document { get; }

        public void Close() => Dispose();

        public void Dispose() => Document.Dispose();
    }
}
