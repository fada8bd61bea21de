/*
 * Provides file helpers over the app data and cache directories, plus type and size checks for
 * attachments. Save writes into app data without replacing an existing file and returns the full
 * path it chose. SaveInTempFolder writes into the cache directory. Read and Delete take names
 * relative to app data, while ReadFromPath takes a full path. Errors in writing and deleting are
 * logged to App Center and reported as null or false instead of being thrown, and reading a
 * missing file returns null.
 */
using System; 
using System.Threading.Tasks;
using System.IO;
using Xamarin.Essentials;

namespace garbeRex.Patient.Services
{
    public class Storage
    {
        public static string Save(string fileName, byte[] fileData)
        {
            try
            {
                var path = FileSystem.AppDataDirectory;
                var filePath = Path.Combine(path, fileName);

                var i = 0;
                // For example, if "report.pdf" exists, the loop tries "report_0.pdf", then
                // "report_1.pdf", and so on until a name is free. Each candidate is built from the
                // original name, so suffixes never stack.
                while (File.Exists(filePath))
                {
                    filePath = Path.Combine(path, Path.GetFileNameWithoutExtension(fileName) + "_" + i + Path.GetExtension(fileName));
                    i++;
                }

                File.WriteAllBytes(filePath, fileData);

                return filePath;
            }
            catch (Exception e)
            {
                AppCenter.Current.LogException(e);
                return null;
            }
        }

        public static string SaveInTempFolder(string fileName, byte[] fileData)
        {
            try
            { 
                var filePath = Path.Combine(FileSystem.CacheDirectory, fileName);

                // File.WriteAllBytes replaces any existing cache file with the same name.
                File.WriteAllBytes(filePath, fileData);

                return filePath;
            }
            catch (Exception e)
            {
                AppCenter.Current.LogException(e);
                return null;
            }
        }

        public static byte[] Read(string fileName)
        {
            var filePath = Path.Combine(FileSystem.AppDataDirectory, fileName);
            return ReadFromPath(filePath);
        }

        public static byte[] ReadFromPath(string path)
        {
            // A missing file gives null, but other IO errors are thrown because there is no try
            // block here.
            if (!File.Exists(path))
                return null;

            return File.ReadAllBytes(path);
        }

        public static Task<byte[]> ReadFromPathAsync(string path)
        {
            // Runs the synchronous read on the thread pool so that callers can await it.
            return Task.Run(() =>
            {
                return ReadFromPath(path);
            });
        }

        public static bool Delete(string fileName)
        {
            try
            {
                var filePath = Path.Combine(FileSystem.AppDataDirectory, fileName);
                // A file that does not exist still counts as a successful delete.
                if (File.Exists(filePath))
                    File.Delete(filePath);

                return true;
            }
            catch (Exception e)
            {
                AppCenter.Current.LogException(e);
                return false;
            }
        }

        public static bool IsValidFileType(string fileName)
        {
            if (string.IsNullOrWhiteSpace(fileName))
                return false;

            // The extension is compared in lower case, so "Scan.PDF" is accepted. A name with no
            // extension gives an empty string and falls to the default case.
            var ext = Path.GetExtension(fileName).ToLower();
            switch (ext)
            {
                case ".jpeg":
                case ".pdf":
                case ".png":
                case ".jpg":
                    return true;

                default:
                    return false;
            }
        }

        /// <summary>
        /// Accepts only streams shorter than 3,000,000 bytes, so a stream of exactly 3,000,000
        /// bytes is rejected. A null stream is invalid.
        /// </summary>
        public static bool IsValidFileSize(Stream stream)
        {
            if (stream == null)
                return false;

            //3MB
            if (stream.Length < 3000000)
                return true;

            return false;
        }

        /// <summary>
        /// Applies the same strict limit of fewer than 3,000,000 bytes to a byte array, and a null
        /// array is invalid.
        /// </summary>
        public static bool IsValidFileSize(byte[] fileData)
        {
            if (fileData == null)
                return false;

            //3MB
            if (fileData.Length < 3000000)
                return true;

            return false;
        }
    }
}
