// Stand-in for Android.Webkit: a WebView that keeps its settings and loaded url and tells its
// client when a page starts and finishes loading (no page content is fetched or run);
// MimeTypeMap maps file extensions to MIME types.
using System;
using System.Collections.Generic;
using Android.Content;

namespace Android.Webkit
{
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class JavascriptInterfaceAttribute : Attribute
    {
    }

    public interface IValueCallback
    {
        void OnReceiveValue(Java.Lang.Object value);
    }

    public class WebSettings : Java.Lang.Object
    {
        public bool SupportZoom { get; private set; }

        public bool BuiltInZoomControls { get; set; }

        public bool LoadWithOverviewMode { get; set; }

        public bool UseWideViewPort { get; set; }

        public bool JavaScriptEnabled { get; set; }

        public void SetSupportZoom(bool support) => SupportZoom = support;
    }

    public class WebViewClient : Java.Lang.Object
    {
        public virtual void OnPageStarted(WebView view, string url, Android.Graphics.Bitmap favicon) { }

        public virtual void OnPageFinished(WebView view, string url) { }
    }

    public class WebView : Android.Views.View
    {
        WebViewClient _client = new WebViewClient();

        public WebView(Context context) : base(context) { }

        public WebSettings Settings { get; } = new WebSettings();

        public string Url { get; private set; }

        public void SetWebViewClient(WebViewClient client) => _client = client;

        // The headless phone runs no JavaScript: the bridge and the scripts go nowhere.
        public void AddJavascriptInterface(Java.Lang.Object obj, string interfaceName) { }

        public void RemoveJavascriptInterface(string name) { }

        public void EvaluateJavascript(string script, IValueCallback resultCallback) { }

        public void LoadUrl(string url)
        {
            Url = url;
            var handler = new Android.OS.Handler(Android.OS.Looper.MainLooper);
            handler.Post(() => _client.OnPageStarted(this, url, null));
            handler.Post(() => _client.OnPageFinished(this, url));
        }

        /// <summary>
        /// The data, MIME type, encoding and history URL are ignored here, and only the base URL,
        /// or about:blank, is reported, while Android loads the given data.
        /// </summary>
        public void LoadDataWithBaseURL(string baseUrl, string data, string mimeType, string encoding, string historyUrl) => LoadUrl(baseUrl ?? "about:blank");
    }

    public class MimeTypeMap : Java.Lang.Object
    {
        /// <summary>
        /// Only these extensions are known, while Android's table holds many more, so other
        /// extensions give null here.
        /// </summary>
        static readonly Dictionary<string, string> _types = new Dictionary<string, string>
        {
            { "pdf", "application/pdf" },
            { "jpg", "image/jpeg" },
            { "jpeg", "image/jpeg" },
            { "png", "image/png" },
            { "gif", "image/gif" },
            { "bmp", "image/bmp" },
            { "webp", "image/webp" },
            { "txt", "text/plain" },
            { "html", "text/html" },
            { "doc", "application/msword" },
            { "docx", "application/vnd.openxmlformats-officedocument.wordprocessingml.document" },
            { "xls", "application/vnd.ms-excel" },
            { "xlsx", "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet" }
        };

        public static MimeTypeMap Singleton { get; } = new MimeTypeMap();

        public string GetMimeTypeFromExtension(string extension) => extension != null && _types.TryGetValue(extension.ToLowerInvariant(), out var type) ? type : null;
    }
}
