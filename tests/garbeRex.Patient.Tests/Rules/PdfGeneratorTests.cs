using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using garbeRex.Patient.Sections.Documents.Models;
using garbeRex.Patient.Services;
using PdfSharp.Pdf.Content;
using PdfSharp.Pdf.Content.Objects;
using PdfSharp.Pdf.IO;
using Xamarin.Essentials;
using Xunit;

namespace garbeRex.Patient.Tests.Rules
{
    /// <summary>
    /// The document a user adds (D4) is one PDF made of the picked files: an image page each, every
    /// page of a picked PDF, in the order picked, under a free name in the app's folder.
    /// </summary>
    public class PdfGeneratorTests
    {
        /// <summary>
        /// A PNG of one pixel.
        /// </summary>
        static readonly byte[] Png = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mP8z8BQDwAEhQGAhKmMIQAAAABJRU5ErkJggg==");

        [Fact]
        public void CreatePdf_JoinsImagesAndPdfPagesInOrderUnderAFreeName()
        {
            if (Isolation.Run(this)) return;
            var files = new List<FileModel>
            {
                new FileModel { Name = "photo.png", Data = Png },
                new FileModel { Name = "letter.pdf", Data = Pdf(2) },
                new FileModel { Name = "scan.png", Data = Png }
            };

            var first = PdfGenerator.CreatePdf("Bilet trimitere", files);
            var second = PdfGenerator.CreatePdf("Bilet trimitere", files);

            Assert.Equal(Path.Combine(FileSystem.AppDataDirectory, "Bilet_trimitere.pdf"), first);
            Assert.Equal(Path.Combine(FileSystem.AppDataDirectory, "Bilet_trimitere_0.pdf"), second);
            using var document = PdfReader.Open(first, PdfDocumentOpenMode.Import);
            Assert.Equal(new[] { 842d, 400, 400, 842 }, document.Pages.Cast<PdfSharp.Pdf.PdfPage>().Select(p => Math.Round(p.Height.Point)));

            // A file that is neither image nor PDF gives no document.
            var broken = new List<FileModel> { new FileModel { Name = "photo.jpg", Data = new byte[] { 1, 2, 3 } } };
            Assert.Null(PdfGenerator.CreatePdf("Broken", broken));
            Assert.False(File.Exists(Path.Combine(FileSystem.AppDataDirectory, "Broken.pdf")));
        }

        [Fact]
        public void CreatePdf_FitsALargeImageOnItsPageOnBothSides()
        {
            if (Isolation.Run(this)) return;
            // A little taller than wide, wider than the page's client area but not taller.
            var files = new List<FileModel> { new FileModel { Name = "scan.bmp", Data = Bmp(700, 710) } };

            using var document = PdfReader.Open(PdfGenerator.CreatePdf("Scan", files), PdfDocumentOpenMode.Import);
            var page = document.Pages[0];
            // The matrices (width, 0, 0, height, x, y): the client area's at the margin, then the image's inside it.
            var content = ContentReader.ReadContent(page).OfType<COperator>().ToList();
            var margin = Operands(content.First(o => o.Name == "cm"))[4];
            var image = Operands(content[content.FindIndex(o => o.Name == "Do") - 1]);
            Assert.InRange(image[0], 1, page.Width.Point - 2 * margin);
            Assert.True(image[4] >= 0);
        }

        static List<double> Operands(COperator matrix) => matrix.Operands.Select(o => o is CInteger i ? i.Value : ((CReal)o).Value).ToList();

        /// <summary>
        /// A white 24-bit BMP of that size.
        /// </summary>
        static byte[] Bmp(int width, int height)
        {
            int row = (width * 3 + 3) & ~3;
            var bmp = new byte[54 + row * height];
            bmp[0] = (byte)'B';
            bmp[1] = (byte)'M';
            BitConverter.GetBytes(bmp.Length).CopyTo(bmp, 2);
            BitConverter.GetBytes(54).CopyTo(bmp, 10);
            BitConverter.GetBytes(40).CopyTo(bmp, 14);
            BitConverter.GetBytes(width).CopyTo(bmp, 18);
            BitConverter.GetBytes(height).CopyTo(bmp, 22);
            BitConverter.GetBytes((short)1).CopyTo(bmp, 26);
            BitConverter.GetBytes((short)24).CopyTo(bmp, 28);
            Array.Fill(bmp, (byte)255, 54, bmp.Length - 54);
            return bmp;
        }

        /// <summary>
        /// A PDF of that many pages, 300 x 400 points each.
        /// </summary>
        static byte[] Pdf(int pages)
        {
            using var document = new PdfSharp.Pdf.PdfDocument();
            for (int i = 0; i < pages; i++)
            {
                var page = document.AddPage();
                page.Width = PdfSharp.Drawing.XUnit.FromPoint(300);
                page.Height = PdfSharp.Drawing.XUnit.FromPoint(400);
            }
            using var stream = new MemoryStream();
            document.Save(stream, false);
            return stream.ToArray();
        }
    }
}
