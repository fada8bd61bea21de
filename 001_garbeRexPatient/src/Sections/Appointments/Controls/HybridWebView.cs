using System;
using Xamarin.Forms;

namespace garbeRex.Patient.Sections.Appointments.Controls
{
    /// <summary>
    /// A WebView whose page JavaScript passes data to the app through invokeCS(data); the platform
    /// renderer hands each call to OnJavascriptDataReceived.
    /// </summary>
    public class HybridWebView : WebView
    {
        public event EventHandler<string> JavascriptDataReceived;

        public void OnJavascriptDataReceived(string data)
        {
            JavascriptDataReceived?.Invoke(this, data);
        }

        /// <summary>
        /// Called when the renderer is disposed, so the view no longer holds its listeners.
        /// </summary>
        public void Dispose()
        {
            JavascriptDataReceived = null;
        }
    }
}
