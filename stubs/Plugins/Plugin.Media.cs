// Stand-in for Plugin.Media: the camera and the gallery of the device stand-in return the file named by
// GARBEREX_DEVICE_PICK, copied into the app's cache as the plugin does; unset, the user cancelled (null).
// The photo is not resized or re-encoded.
using System;
using System.IO;
using System.Threading.Tasks;
using Plugin.Media.Abstractions;
using Xamarin.Essentials;
using IOPath = System.IO.Path;

namespace Plugin.Media.Abstractions
{
    public enum PhotoSize
    {
        Full,
        MaxWidthHeight
    }

    public class PickMediaOptions
    {
        public PhotoSize PhotoSize { get; set; } = PhotoSize.Full;

        public int? MaxWidthHeight { get; set; }

        public int CompressionQuality { get; set; } = 100;

        public bool RotateImage { get; set; } = true;
    }

    public class StoreCameraMediaOptions
    {
        public PhotoSize PhotoSize { get; set; } = PhotoSize.Full;

        public int? MaxWidthHeight { get; set; }

        public int CompressionQuality { get; set; } = 100;

        public bool RotateImage { get; set; } = true;

        public bool? AllowCropping { get; set; }
    }

    public class MediaFile : IDisposable
    {
        public MediaFile(string path) => Path = path;

        public string Path { get; }

        public Stream GetStream() => File.OpenRead(Path);

        /// <summary>Holds nothing open: each stream is the caller's to close.</summary>
        public void Dispose() { }
    }
}

namespace Plugin.Media
{
    public static class CrossMedia
    {
        public static bool IsSupported => true;

        public static MediaImplementation Current { get; } = new MediaImplementation();
    }

    public class MediaImplementation
    {
        public bool IsCameraAvailable => true;

        public bool IsTakePhotoSupported => true;

        /// <summary>
        /// The camera's photo is named as the camera names it, IMG_yyyyMMdd_HHmmss.
        /// </summary>
        public Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options)
            => Task.FromResult(CopyPicked(picked => $"IMG_{DateTime.Now:yyyyMMdd_HHmmss}{IOPath.GetExtension(picked)}"));

        /// <summary>
        /// The gallery's photo keeps its name.
        /// </summary>
        public Task<MediaFile> PickPhotoAsync(PickMediaOptions options = null)
            => Task.FromResult(CopyPicked(picked => IOPath.GetFileName(picked)));

        static MediaFile CopyPicked(Func<string, string> name)
        {
            var picked = Environment.GetEnvironmentVariable("GARBEREX_DEVICE_PICK");
            if (string.IsNullOrWhiteSpace(picked))
                return null;

            var path = IOPath.Combine(FileSystem.CacheDirectory, name(picked));
            File.Copy(picked, path, true);
            return new MediaFile(path);
        }
    }
}
