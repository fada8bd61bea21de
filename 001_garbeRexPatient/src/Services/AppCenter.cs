/*
 * Wraps the App Center SDK in a lazily created singleton that starts analytics and crash reporting
 * on first access. It then offers the install id, error reports tagged with the current patient's
 * server id, and fire-and-forget feedback events. Neither logging method lets its own failure
 * reach the caller.
 */
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace garbeRex.Patient.Services
{
    public class AppCenter
    {
        static readonly Lazy<AppCenter> _implementationHolder = new Lazy<AppCenter>(() => new AppCenter());

        public static AppCenter Current => _implementationHolder.Value;

        AppCenter()
        {
            Microsoft.AppCenter.AppCenter.Start("ios=YOUR_IOS_APP_SECRET;android=YOUR_ANDROID_APP_SECRET",typeof(Analytics), typeof(Crashes));
            Microsoft.AppCenter.AppCenter.LogLevel = LogLevel.Verbose;
        }

        public Task<Guid?> GetInstallIdAsync() => Microsoft.AppCenter.AppCenter.GetInstallIdAsync();

        public void LogException(Exception ex)
        {
            try
            {
                // When no patient is loaded, the userId property is reported as "0".
                var patientId = App.Patient is null ? 0 : App.Patient.ServerId;
                var properties = new Dictionary<string, string> {
                { "Source", ex.Source },
                { "Message", ex.Message },
                { "StackTrace", ex.StackTrace },
                { "userId", patientId.ToString() } };

                Crashes.TrackError(ex, properties);
            }
            catch { }
        }

        public void LogFeedback(string subject, string message, string category)
        {
            // Runs on the thread pool and is not awaited. The event maps the subject to the
            // category and message: subject Bug, category UI and message Crash give {Bug: " [UI] -
            // Crash"}.
            _ = Task.Run(() =>
            {
                try
                {
                    var content = new Dictionary<string, string> {
                    { subject, $" [{category}] - {message}" } };

                    Analytics.TrackEvent(AnalyticsEventType.UserFeedback, content);
                }
                catch { }
            });
        }
    }
}
