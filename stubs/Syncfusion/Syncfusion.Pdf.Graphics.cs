// Stand-in for Syncfusion.Pdf.Graphics: page graphics that draw images and page templates, images read
// from a stream, and templates made of a page of a loaded document, all through PDFsharp.
using System;
using System.IO;
using PdfSharp.Drawing;
using Syncfusion.Drawing;

namespace Syncfusion.Pdf.Graphics
{
    public class PdfGraphics
    {
        readonly Func<XGraphics> _open;
        XGraphics _graphics;

        /// <summary>
        /// open creates the drawing surface on first use; without it (a loaded page) drawing does
        /// nothing.
        /// </summary>
        internal PdfGraphics(Func<XGraphics> open) => _open = open;

        public void ScaleTransform(float scaleX, float scaleY) => Apply(graphics => graphics.ScaleTransform(scaleX, scaleY));

        /// <summary>
        /// Draws the image in the given rectangle of the client area, in points.
        /// </summary>
        public void DrawImage(PdfImage image, float x, float y, float width, float height)
            => Apply(graphics => graphics.DrawImage(image.Image, x, y, width, height));

        public void DrawPdfTemplate(PdfTemplate template, PointF location, SizeF size)
        {
            Apply(graphics =>
            {
                using (var form = XPdfForm.FromStream(new MemoryStream(template.DocumentData)))
                {
                    form.PageNumber = template.PageNumber;
                    graphics.DrawImage(form, location.X, location.Y, size.Width, size.Height);
                }
            });
        }

        /// <summary>
        /// Ends drawing, so that what was drawn is written into the page.
        /// </summary>
        internal void Close()
        {
            _graphics?.Dispose();
            _graphics = null;
        }

        void Apply(Action<XGraphics> operation)
        {
            if (_graphics == null && _open != null)
                _graphics = _open();

            if (_graphics != null)
                operation(_graphics);
        }
    }

    public class PdfImage
    {
        PdfImage(XImage image) => Image = image;

        /// <summary>
        /// Reads a JPEG, PNG or BMP image.
        /// </summary>
        public static PdfImage FromStream(Stream stream) => new PdfImage(XImage.FromStream(stream));

        /// <summary>
        /// In pixels.
        /// </summary>
        public int Width => Image.PixelWidth;

        public int Height => Image.PixelHeight;

        internal XImage Image { get; }
    }

    /// <summary>
    /// A page of a loaded document, to be drawn on other pages.
    /// </summary>
    public class PdfTemplate
    {
        internal PdfTemplate(byte[] documentData, int pageNumber, SizeF size)
        {
            DocumentData = documentData;
            PageNumber = pageNumber;
            Size = size;
        }

        public SizeF Size { get; }

        internal byte[] DocumentData { get; }

        internal int PageNumber { get; }
    }
}
