// Stand-in for Android.Net.Uri: a parsed uri string (scheme, path) as the content resolver reads it.
using System;

namespace Android.Net
{
    public class Uri : Java.Lang.Object, Android.OS.IParcelable
    {
        readonly string _uriString;

        Uri(string uriString)
        {
            _uriString = uriString;

            var rest = uriString;
            var colon = uriString.IndexOf(':');
            var slash = uriString.IndexOf('/');
            if (colon > 0 && (slash < 0 || colon < slash))
            {
                Scheme = uriString.Substring(0, colon);
                rest = uriString.Substring(colon + 1);
            }

            var end = rest.IndexOfAny(new[] { '?', '#' });
            if (end >= 0)
                rest = rest.Substring(0, end);
            if (rest.StartsWith("//"))
            {
                var pathStart = rest.IndexOf('/', 2);
                Authority = pathStart < 0 ? rest.Substring(2) : rest.Substring(2, pathStart - 2);
                rest = pathStart < 0 ? string.Empty : rest.Substring(pathStart);
            }
            // An opaque uri such as mailto:a gives the path a here; Android gives null for it.
            Path = rest.Length == 0 ? null : System.Uri.UnescapeDataString(rest);
        }

        public string Scheme { get; }

        public string Authority { get; }

        /// <summary>The decoded path.</summary>
        public string Path { get; }

        /// <summary>
        /// A null string throws ArgumentNullException here; Android throws NullPointerException.
        /// </summary>
        public static Uri Parse(string uriString) => new Uri(uriString ?? throw new ArgumentNullException(nameof(uriString)));

        public static Uri FromFile(Java.IO.File file) => new Uri(new System.Uri(file.AbsolutePath).AbsoluteUri);

        public override string ToString() => _uriString;
    }
}
