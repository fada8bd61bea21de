// Stand-in for Microsoft.AppCenter.Crashes: a handled error, once Crashes is started, is printed as one line.
using System;
using System.Collections.Generic;

namespace Microsoft.AppCenter.Crashes
{
    public class Crashes
    {
        public static void TrackError(Exception exception, IDictionary<string, string> properties = null)
        {
            if (AppCenter.IsStarted(typeof(Crashes)))
                AppCenter.Print("crashes", $"{exception.GetType().FullName}: {exception.Message}", properties);
        }
    }
}
