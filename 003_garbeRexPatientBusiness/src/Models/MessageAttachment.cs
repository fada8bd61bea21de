/*
 * Attachment file kept under the app data directory, exposing its full Path and a Thumbnail for
 * views.
 */
using System;
using Xamarin.Essentials;
using IO = System.IO;

namespace garbeRex.Patient.Business.Models
{
    public class MessageAttachment : BaseModel
    {
        public long MessageId { get; set; }
        public long ServerId { get; set; }
        public string FileNameWithExtension { get; set; }

        
        public string Path => IO.Path.Combine(FileSystem.AppDataDirectory, FileNameWithExtension ?? string.Empty);
      
        /// <summary>
        /// No file name gives the paper clip image, a .pdf extension in any letter case the pdf
        /// image, and anything else the file's own path.
        /// </summary>
        public string Thumbnail
        {
            get
            {
                if (string.IsNullOrWhiteSpace(FileNameWithExtension)) return "paper_clip.png";

                if (IO.Path.GetExtension(FileNameWithExtension).ToLower() == ".pdf") return "pdf.png";
                return IO.Path.Combine(FileSystem.AppDataDirectory, FileNameWithExtension);
            }
            
        }

        /// <summary>
        /// Thumbnail is computed with no setter, so callers raise its notification here after
        /// changing the file name.
        /// </summary>
        public void RaiseThumbnailPropertyChanged()
        {
            RaisePropertyChanged(nameof(Thumbnail));
        }
    }
}
