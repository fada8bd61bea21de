// Stand-in for Microsoft.AppCenter.Analytics: an event, once Analytics is started, is printed as one line.
using System.Collections.Generic;

namespace Microsoft.AppCenter.Analytics
{
    public class Analytics
    {
        public static void TrackEvent(string name, IDictionary<string, string> properties = null)
        {
            if (AppCenter.IsStarted(typeof(Analytics)))
                AppCenter.Print("analytics", name, properties);
        }
    }
}
