/*
 * String helpers that classify file names by extension, ignoring case, and convert text to and
 * from Base64 through UTF-8. Null or blank input yields false or null rather than an exception.
 */
using System.IO;
using System.Text;

namespace garbeRex.Patient.Utils
{
    public static class StringExtensions
    {
        public static bool IsPdf(this string self)
        {
            if (string.IsNullOrWhiteSpace(self)) return false;
            var extension = Path.GetExtension(self);
            // A name with no extension, or one ending in a dot, has an empty extension, so it is
            // neither PDF nor image. "Scan.PDF" lowers to ".pdf" and matches.
            if (string.IsNullOrWhiteSpace(extension)) return false;
            return extension.ToLower() == ".pdf";
        }

        public static bool IsImage(this string self)
        {
            if (string.IsNullOrWhiteSpace(self)) return false;
            var extension = Path.GetExtension(self);
            if (string.IsNullOrWhiteSpace(extension)) return false;
            extension = extension.ToLower();
            return extension == ".png" || extension == ".jpg" || extension == ".jpeg";
        }

        public static string EncodeBase64(this string text)
        {
            if (text == null) return null;
            var textBytes = Encoding.UTF8.GetBytes(text);
            return System.Convert.ToBase64String(textBytes);
        }

        public static string DecodeBase64(this string encodedText)
        {
            if (encodedText == null) return null;
            // Input that is not valid Base64 throws FormatException.
            byte[] encodedBytes = System.Convert.FromBase64String(encodedText);
            return Encoding.UTF8.GetString(encodedBytes);
        }
    }
}
