/*
 * Hooks a HybridWebView up to Android so that page script can send strings to the shared control.
 * OnElementChanged turns on JavaScript and zoom, installs a JavascriptWebViewClient that injects
 * an invokeCS(data) function after every page load, and registers a JSInterface under the name
 * jsInterface. When the page calls invokeCS, the call goes to jsInterface.InvokeCS, which hands
 * the string to the element's OnJavascriptDataReceived. The interface name used in the injected
 * script and in AddJavascriptInterface has to match.
 */
using Android.Content;
using Android.Webkit;
using garbeRex.Patient.Droid.Renderers;
using garbeRex.Patient.Sections.Appointments.Controls;
using Java.Interop;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(HybridWebView), typeof(HybridWebViewRenderer))]

namespace garbeRex.Patient.Droid.Renderers
{
    public class HybridWebViewRenderer : WebViewRenderer
    {
        /// <summary>
        /// This text is injected as script and forwards page data to the bridge object registered
        /// as jsInterface.
        /// </summary>
        const string InvokeXamarinFormsAction = @"function invokeCS(data) { jsInterface.InvokeCS(data); }";

        public HybridWebViewRenderer(Context context) : base(context)
        {

        }

        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.WebView> e)
        {
            base.OnElementChanged(e);

            // A detached element loses its bridge, so the old element stops receiving script data.
            if (e.OldElement != null)
            {
                Control.RemoveJavascriptInterface("jsInterface");
            }

            if (e.NewElement != null)
            {
                if (Control != null)
                {
                    Control.Settings.SetSupportZoom(true);
                    Control.Settings.BuiltInZoomControls = true;
                    Control.Settings.LoadWithOverviewMode = true;
                    Control.Settings.UseWideViewPort = true;
                    Control.Settings.JavaScriptEnabled = true;

                    // The client injects the function again on each finished page, because a new
                    // page load discards the previous page's script functions.
                    Control.SetWebViewClient(new JavascriptWebViewClient(this, $"javascript: {InvokeXamarinFormsAction}"));
                    Control.AddJavascriptInterface(new JSInterface(Element as HybridWebView), "jsInterface");
                }
            }
        }

        /// <summary>
        /// Disposing the renderer also disposes its HybridWebView element before the base cleanup
        /// runs.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                ((HybridWebView)Element).Dispose();
            }

            base.Dispose(disposing);
        }
    }

    public class JSInterface : Java.Lang.Object
    {
        HybridWebView _webView;

        public JSInterface(HybridWebView webView)
        {
            _webView = webView;
        }

        /// <summary>
        /// Both attributes are needed for Android to expose this method to page script, and Android
        /// calls it on a WebView background thread rather than the UI thread.
        /// </summary>
        [JavascriptInterface]
        [Export]
        public void InvokeCS(string data)
        {
            if (_webView != null)
            {
                _webView.OnJavascriptDataReceived(data);
            }
        }
    }

    public class JavascriptWebViewClient : FormsWebViewClient
    {
        string _javascript;

        public JavascriptWebViewClient(HybridWebViewRenderer renderer, string javascript) : base(renderer)
        {
            _javascript = javascript;
        }

        public override void OnPageFinished(Android.Webkit.WebView view, string url)
        {
            // The base call runs first to keep the Forms navigation handling, and only then is the
            // function defined in the loaded page.
            base.OnPageFinished(view, url);
            view.EvaluateJavascript(_javascript, null);
        }
    }
}
