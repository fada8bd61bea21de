/*
 * Builds PDF files from FileModel lists with Syncfusion and saves them in the app data directory.
 * Each method returns the saved path, or logs the exception to AppCenter and returns null. Images
 * go one per page, shrunk only when they exceed the client area, keeping aspect ratio, and
 * centred. The methods differ in how they treat PDF items: decoded as images, imported page by
 * page, redrawn as fitted templates, or merged whole. Every method replaces spaces in the name
 * with underscores and picks a file name that does not exist yet.
 */
using System;
using System.Collections.Generic;
using garbeRex.Patient.Models;
using garbeRex.Patient.Sections.Documents.Models;
using System.IO;
using IOPath = System.IO.Path;
using Xamarin.Essentials;
using garbeRex.Shared.Utils;
using Syncfusion.Drawing;
using Syncfusion.Pdf;
using Syncfusion.Pdf.Graphics;
using Syncfusion.Pdf.Parsing;

namespace garbeRex.Patient.Services
{
    public class PdfGenerator
    {
        /// <summary>
        /// Each item becomes one page, and no IsPdf check is made, so every item is decoded as an
        /// image. A null name or list throws inside the try and produces null.
        /// </summary>
        public string GenerateFromFiles(string name, List<FileModel> files)
        {
            try
            {
                name = name.Replace(" ", "_");
                var document = new PdfDocument();
                document.Compression = PdfCompressionLevel.Normal;
                foreach (var file in files)
                {
                    var page = document.Pages.Add();
                    // An image that cannot be decoded throws here, and the whole call returns null
                    // without writing any file.
                    PdfImage image = PdfImage.FromStream(new MemoryStream(file.Data));
                    float factor;
                    float height = image.Height;
                    float width = image.Width;
                    // Images taller than the client area's shape are limited by its height and
                    // the others by its width, keeping aspect ratio; an image within bounds keeps
                    // its size. Example: a 1000x2000 image on an 800 high client area has a
                    // factor of 2.5 and is drawn at 400x800.
                    if (height * page.GetClientSize().Width > width * page.GetClientSize().Height)
                    {
                        if (image.Height > page.GetClientSize().Height)
                        {
                            factor = image.Height / page.GetClientSize().Height;
                            height = page.GetClientSize().Height;
                            width = image.Width / factor;
                        }
                    }
                    else
                    {
                        if (image.Width > page.GetClientSize().Width)
                        {
                            // Example: a 1200x600 image on a 600 wide client area gives a factor
                            // of 2 and is drawn at 600x300.
                            factor = image.Width / page.GetClientSize().Width;
                            width = page.GetClientSize().Width;
                            height = image.Height / factor;
                        }
                    }
                    // Centres the image; a scaled image fits the client area on both sides.
                    float x = (page.GetClientSize().Width - width) / 2;
                    float y = (page.GetClientSize().Height - height) / 2;
                    page.Graphics.DrawImage(image, x, y, width, height);
                }
                // Never overwrites an existing file. With report.pdf present the name becomes
                // report_0.pdf, then report_1.pdf if that also exists, and so on.
                string dir = FileSystem.AppDataDirectory;
                string destinationFile = IOPath.Combine(dir, name + ".pdf");
                int counter = 0;
                while (File.Exists(destinationFile))
                {
                    destinationFile = IOPath.Combine(dir, name + "_" + counter.ToString() + ".pdf");
                    counter++;
                }
                // FileMode.Create would truncate an existing file, but the loop above has already
                // chosen a free name.
                using (System.IO.FileStream stream = new System.IO.FileStream(destinationFile, System.IO.FileMode.Create))
                {
                    document.Save(stream);
                    stream.Flush();
                    stream.Close();
                }
                document.Close();
                document.Dispose();
                return destinationFile;
            }
            catch (Exception ex)
            {
                AppCenter.Current.LogException(ex);
                return null;
            }
        }

        /// <summary>
        /// Creates PDF document and save it.
        /// </summary>
        /// <param name="name">Name of the document</param>
        /// <param name="files">Images and PDF files to include</param>
        public static string CreatePdf(string name, List<FileModel> files)
        {
            // Items are added in list order: PDF items contribute all of their pages and each
            // image takes one page, so the page order follows the files list. A null list or name
            // throws and yields null.
            try
            {
                //Create a new PDF document
                PdfDocument doc = new PdfDocument();
                
                //Add a page
                for (int i = 0; i < files.Count; i++)
                {
                    // The same stream feeds whichever branch the item's IsPdf flag selects.
                    var stream = new MemoryStream(files[i].Data);
                    if (files[i].IsPdf)
                    {
                        //Load source document
                        PdfLoadedDocument loadDocument = new PdfLoadedDocument(stream);
                        //Import every page from source document to the created destination PDF document
                        for (int pageIndex = 0; pageIndex < loadDocument.PageCount; pageIndex++)
                        {
                            // Pages are appended in source order after any pages already added.
                            doc.ImportPage(loadDocument, pageIndex);
                        }
                    }
                    else
                    {
                        PdfPage page = doc.Pages.Add();
                        PdfImage image = PdfImage.FromStream(stream);
                        float factor;
                        float height = image.Height;
                        float width = image.Width;
                        // Same fit-and-centre rule as in GenerateFromFiles.
                        if (height * page.GetClientSize().Width > width * page.GetClientSize().Height)
                        {
                            if (image.Height > page.GetClientSize().Height)
                            {
                                factor = image.Height / page.GetClientSize().Height;
                                height = page.GetClientSize().Height;
                                width = image.Width / factor;
                            }
                        }
                        else
                        {
                            if (image.Width > page.GetClientSize().Width)
                            {
                                factor = image.Width / page.GetClientSize().Width;
                                width = page.GetClientSize().Width;
                                height = image.Height / factor;
                            }
                        }
                        float x = (page.GetClientSize().Width - width) / 2;
                        float y = (page.GetClientSize().Height - height) / 2;
                        page.Graphics.DrawImage(image, x, y, width, height);
                    }
                }

                // Only spaces are replaced; for example "Lab results" is saved as Lab_results.pdf.
                name = name.Replace(" ", "_");
                //Saving the document
                string dir = FileSystem.AppDataDirectory;
                string destinationFile = IOPath.Combine(dir, name + ".pdf");
                int counter = 0;
                // Same free-name search as in GenerateFromFiles: name.pdf, then name_0.pdf,
                // name_1.pdf and onward.
                while (File.Exists(destinationFile))
                {
                    destinationFile = IOPath.Combine(dir, name + "_" + counter.ToString() + ".pdf");
                    counter++;
                }
                using (System.IO.FileStream stream = new System.IO.FileStream(destinationFile, System.IO.FileMode.Create))
                {
                    doc.Save(stream);
                    stream.Flush();
                    stream.Close();
                }

                doc.Close();
                doc.Dispose();
                return destinationFile;
            }
            catch (Exception ex)
            {
                AppCenter.Current.LogException(ex);
                return null;
            }
        }

        /// <summary>
        /// Unlike CreatePdf, PDF pages are not imported. Each one is drawn as a template onto a new
        /// page of this document, so all pages in the result share one page size.
        /// </summary>
        public static string CreatePdf1(string name, List<FileModel> files)
        {
            try
            {
                //Create a new PDF document
                PdfDocument doc = new PdfDocument();
                doc.EnableMemoryOptimization = true;
                // Set before any page is added, so that each page, image pages included, uses A4
                // portrait.
                doc.PageSettings.Size = PdfPageSize.A4;
                doc.PageSettings.Orientation = PdfPageOrientation.Portrait;

                //Add a page
                for (int i = 0; i < files.Count; i++)
                {
                    var stream = new MemoryStream(files[i].Data);
                    if (files[i].IsPdf)
                    {
                        //Load source document
                        PdfLoadedDocument loadDocument = new PdfLoadedDocument(stream);
                        loadDocument.EnableMemoryOptimization = true;
                        //Draw every page of the source document on a new page of the destination PDF document
                        for (int pageIndex = 0; pageIndex < loadDocument.PageCount; pageIndex++)
                        {
                            PdfPage page = doc.Pages.Add();
                            // The source page size drives the fit, in the same way the image size
                            // does in the image branch.
                            PdfPageBase sourcePage = loadDocument.Pages[pageIndex];

                            // The scale stays 1 unless the page is larger than the client area.
                            float factor;
                            float scaleX = 1;
                            float scaleY = 1;
                            float pageHeight = sourcePage.Size.Height;
                            float pageWidth = sourcePage.Size.Width;
                            // Cross-multiplying compares the shapes of the source page and the
                            // client area without a division.
                            if (pageHeight * page.GetClientSize().Width > pageWidth * page.GetClientSize().Height)
                            {
                                if (sourcePage.Size.Height > page.GetClientSize().Height)
                                {
                                    factor = sourcePage.Size.Height / page.GetClientSize().Height;
                                    // The scale is the inverse of the factor. Example: a 600x1200
                                    // source on a 500x800 client area takes this branch with
                                    // factor 1.5 and scale 2/3, and is drawn 400x800.
                                    scaleY = scaleX = 1 / factor;
                                    pageHeight = page.GetClientSize().Height;
                                    pageWidth = sourcePage.Size.Width / factor;
                                }
                            }
                            else
                            {
                                if (sourcePage.Size.Width > page.GetClientSize().Width)
                                {
                                    factor = sourcePage.Size.Width / page.GetClientSize().Width;
                                    scaleX = scaleY = 1 / factor;
                                    pageWidth = page.GetClientSize().Width;
                                    pageHeight = sourcePage.Size.Height / factor;
                                }
                            }
                            // Centres the drawn page; a page within bounds keeps scale 1 and its
                            // own size.
                            float x = (page.GetClientSize().Width - pageWidth) / 2;
                            float y = (page.GetClientSize().Height - pageHeight) / 2;

                            // Applied to the source page before its template is taken, shrinking
                            // it by the factor.
                            sourcePage.Graphics.ScaleTransform(scaleX, scaleY);
                            PdfTemplate template = sourcePage.CreateTemplate();
                            // Drawn at the centred position with the fitted size computed above.
                            page.Graphics.DrawPdfTemplate(template, new PointF(x, y),
                                new SizeF(pageWidth, pageHeight));
                        }
                        // Each source document is closed once all its pages are drawn, before the
                        // next item is read.
                        loadDocument.Close();
                    }
                    else
                    {
                        // Images follow the same fit-and-centre rule as in the other methods.
                        PdfPage page = doc.Pages.Add();
                        PdfImage image = PdfImage.FromStream(stream);
                        float factor;
                        float height = image.Height;
                        float width = image.Width;
                        if (height * page.GetClientSize().Width > width * page.GetClientSize().Height)
                        {
                            if (image.Height > page.GetClientSize().Height)
                            {
                                factor = image.Height / page.GetClientSize().Height;
                                height = page.GetClientSize().Height;
                                width = image.Width / factor;
                            }
                        }
                        else
                        {
                            if (image.Width > page.GetClientSize().Width)
                            {
                                factor = image.Width / page.GetClientSize().Width;
                                width = page.GetClientSize().Width;
                                height = image.Height / factor;
                            }
                        }
                        float x = (page.GetClientSize().Width - width) / 2;
                        float y = (page.GetClientSize().Height - height) / 2;
                        page.Graphics.DrawImage(image, x, y, width, height);
                    }
                }

                // Spaces become underscores only after the pages have been drawn.
                name = name.Replace(" ", "_");
                //Saving the document
                string dir = FileSystem.AppDataDirectory;
                string destinationFile = IOPath.Combine(dir, name + ".pdf");
                int counter = 0;
                // Picks the first free name among name.pdf, name_0.pdf, name_1.pdf and so on.
                while (File.Exists(destinationFile))
                {
                    destinationFile = IOPath.Combine(dir, name + "_" + counter.ToString() + ".pdf");
                    counter++;
                }
                using (System.IO.FileStream stream = new System.IO.FileStream(destinationFile, System.IO.FileMode.Create))
                {
                    doc.Save(stream);
                    stream.Flush();
                    stream.Close();
                }

                doc.Close();
                doc.Dispose();
                return destinationFile;
            }
            catch (Exception ex)
            {
                AppCenter.Current.LogException(ex);
                return null;
            }
        }

        /// <summary>
        /// Reads every item as a PDF, without checking IsPdf, and merges them into one document in
        /// list order.
        /// </summary>
        public string MergePdfFiles(string name, List<FileModel> files)
        {

            try
            {
                name = name.Replace(" ", "_");
                // One MemoryStream per item, in list order, is handed to PdfDocument.Merge.
                System.IO.Stream[] documentStream = new System.IO.Stream[files.Count];
                for (int i = 0; i < files.Count; i++)
                {
                    documentStream[i] = new MemoryStream(files[i].Data);
                }

                PdfDocument finalDocument = new PdfDocument();
                PdfMergeOptions mergeOptions = new PdfMergeOptions();
                mergeOptions.OptimizeResources = true;
                // Merges the streams into finalDocument with the resource optimisation enabled on
                // the line above.
                PdfDocument.Merge(finalDocument, mergeOptions, documentStream);
                //Saving the document
                string dir = FileSystem.AppDataDirectory;
                string destinationFile = IOPath.Combine(dir, name + ".pdf");
                int counter = 0;
                // Same free-name search as in the other methods, so no existing file is
                // overwritten.
                while (File.Exists(destinationFile))
                {
                    destinationFile = IOPath.Combine(dir, name + "_" + counter.ToString() + ".pdf");
                    counter++;
                }
                using (System.IO.FileStream stream = new System.IO.FileStream(destinationFile, System.IO.FileMode.Create))
                {
                    finalDocument.Save(stream);
                    stream.Flush();
                    stream.Close();
                }

                // Closes and disposes the merged document after it is written, then returns the
                // chosen path.
                finalDocument.Close();
                finalDocument.Dispose();
                return destinationFile;
            }
            catch (Exception ex)
            {
                AppCenter.Current.LogException(ex);
                return null;
            }
        }
    }
}
