// Stand-in for Xamarin.Essentials.PhoneDialer, Email, Launcher and Share: the phone would open
// its dialer, mail composer, a viewer app or the share sheet; here each prints one line saying so.
using System;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class PhoneDialer
    {
        public static void Open(string number)
        {
            if (string.IsNullOrWhiteSpace(number))
                throw new ArgumentNullException(nameof(number));

            // Only a console line is written: no dialer opens, and the
            // FeatureNotSupportedException that Xamarin.Essentials throws on a device without a
            // dialer never comes.
            Console.WriteLine($"[device] dial {number}");
        }
    }

    public static class Email
    {
        public static Task ComposeAsync(string subject, string body, params string[] to)
        {
            Console.WriteLine($"[device] email to {string.Join(";", to ?? new string[0])} subject \"{subject}\" body \"{body}\"");
            return Task.CompletedTask;
        }
    }

    public static class Launcher
    {
        public static Task OpenAsync(OpenFileRequest request)
        {
            Console.WriteLine($"[device] open {request.File.FullPath} ({request.File.ContentType}) \"{request.Title}\"");
            return Task.CompletedTask;
        }
    }

    public static class Share
    {
        public static Task RequestAsync(ShareFileRequest request)
        {
            Console.WriteLine($"[device] share {request.File.FullPath} ({request.File.ContentType}) \"{request.Title}\"");
            return Task.CompletedTask;
        }
    }

    public class OpenFileRequest
    {
        public string Title { get; set; }

        public ReadOnlyFile File { get; set; }
    }

    public class ShareFileRequest
    {
        public ShareFileRequest(string title, ShareFile file)
        {
            Title = title;
            File = file;
        }

        public string Title { get; set; }

        public ShareFile File { get; set; }
    }

    public abstract class FileBase
    {
        protected FileBase(string fullPath)
        {
            if (string.IsNullOrWhiteSpace(fullPath))
                throw new ArgumentNullException(nameof(fullPath));

            FullPath = fullPath;
            ContentType = Android.Webkit.MimeTypeMap.Singleton.GetMimeTypeFromExtension(System.IO.Path.GetExtension(fullPath).TrimStart('.').ToLowerInvariant()) ?? "application/octet-stream";
        }

        public string FullPath { get; }

        public string ContentType { get; set; }
    }

    public class ReadOnlyFile : FileBase
    {
        public ReadOnlyFile(string fullPath) : base(fullPath) { }
    }

    public class ShareFile : FileBase
    {
        public ShareFile(string fullPath) : base(fullPath) { }
    }
}
