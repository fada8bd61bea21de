/*
 * Reads an image file's pixel width and height without loading the pixels, because
 * InJustDecodeBounds makes DecodeFile fill only the size fields of the options. A file that cannot
 * be decoded gives -1 for both.
 */
using Android.Graphics;
using garbeRex.Patient.DependencyServices;
using garbeRex.Patient.Droid.Services;
using Xamarin.Forms;

[assembly: Dependency(typeof(ImageSizeService))]

namespace garbeRex.Patient.Droid.Services
{
    public class ImageSizeService : IImageSize
    {
        public Size Get(string filePath)
        {
            var options = new BitmapFactory.Options { InJustDecodeBounds = true };
            BitmapFactory.DecodeFile(filePath, options);

            return new Size(options.OutWidth, options.OutHeight);
        }
    }
}
