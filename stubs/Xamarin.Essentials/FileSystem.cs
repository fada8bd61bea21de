// Stand-in for Xamarin.Essentials.FileSystem: the phone's app storage is a folder on this machine,
// GARBEREX_DEVICE_DIR, or a folder under the user's local application data when it is unset.
using System;
using System.IO;

namespace Xamarin.Essentials
{
    public static class FileSystem
    {
        public static string DeviceDirectory
        {
            get
            {
                var dir = Environment.GetEnvironmentVariable("GARBEREX_DEVICE_DIR");
                if (string.IsNullOrWhiteSpace(dir))
                    dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "garbeRex.Patient.Device");
                return dir;
            }
        }

        public static string AppDataDirectory => Created(Path.Combine(DeviceDirectory, "files"));

        public static string CacheDirectory => Created(Path.Combine(DeviceDirectory, "cache"));

        static string Created(string dir)
        {
            Directory.CreateDirectory(dir);
            return dir;
        }
    }
}
