using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using garbeRex.Patient.Sections.Documents.Models;
using garbeRex.Patient.Services;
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
        [Fact]
        public void CreatePdf_JoinsImagesAndPdfPagesInOrderUnderAFreeName()
        {
            if (Isolation.Run(this)) return;
            var files = new List<FileModel>
            {
                new FileModel { Name = "photo.png", Data = Png(20, 40) },
                new FileModel { Name = "letter.pdf", Data = Pdf(2) },
                new FileModel { Name = "scan.png", Data = Png(40, 20) }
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

        /// <summary>
        /// A grey RGB PNG of the given size.
        /// </summary>
        static byte[] Png(int width, int height)
        {
            var raw = new MemoryStream();
            for (int y = 0; y < height; y++)
            {
                raw.WriteByte(0);
                raw.Write(Enumerable.Repeat((byte)128, width * 3).ToArray());
            }
            var data = new MemoryStream();
            using (var zlib = new ZLibStream(data, CompressionLevel.Optimal, true))
                raw.WriteTo(zlib);

            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            void Chunk(string type, byte[] body)
            {
                var typed = System.Text.Encoding.ASCII.GetBytes(type).Concat(body).ToArray();
                png.Write(BigEndian((uint)body.Length));
                png.Write(typed);
                png.Write(BigEndian(Crc32(typed)));
            }
            Chunk("IHDR", BigEndian((uint)width).Concat(BigEndian((uint)height)).Concat(new byte[] { 8, 2, 0, 0, 0 }).ToArray());
            Chunk("IDAT", data.ToArray());
            Chunk("IEND", Array.Empty<byte>());
            return png.ToArray();
        }

        static byte[] BigEndian(uint value) => BitConverter.GetBytes(value).Reverse().ToArray();

        static uint Crc32(byte[] bytes)
        {
            uint crc = 0xFFFFFFFF;
            foreach (var b in bytes)
            {
                crc ^= b;
                for (int k = 0; k < 8; k++)
                    crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
            }
            return ~crc;
        }
    }
}
