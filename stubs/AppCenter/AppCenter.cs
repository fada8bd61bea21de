// Stand-in for Microsoft.AppCenter: Start records the services it starts, and the install id is a
// Guid made once and kept in a file of the device's app data.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace Microsoft.AppCenter
{
    public enum LogLevel
    {
        Verbose = 2,
        Assert = 7
    }

    public static class AppCenter
    {
        const string InstallIdFileName = "appcenter.installid";

        static readonly HashSet<Type> _startedServices = new HashSet<Type>();

        public static LogLevel LogLevel { get; set; } = LogLevel.Assert;

        /// <summary>
        /// The secret names one app per platform ("ios=…;android=…"); the services are the
        /// Analytics and Crashes types.
        /// </summary>
        public static void Start(string appSecret, params Type[] services)
        {
            lock (_startedServices)
                _startedServices.UnionWith(services);
        }

        /// <summary>
        /// Null until the SDK is started.
        /// </summary>
        public static Task<Guid?> GetInstallIdAsync()
        {
            lock (_startedServices)
            {
                if (_startedServices.Count == 0)
                    return Task.FromResult<Guid?>(null);

                var path = Path.Combine(FileSystem.AppDataDirectory, InstallIdFileName);
                if (!File.Exists(path) || !Guid.TryParse(File.ReadAllText(path), out var installId))
                {
                    installId = Guid.NewGuid();
                    File.WriteAllText(path, installId.ToString());
                }
                return Task.FromResult<Guid?>(installId);
            }
        }

        internal static bool IsStarted(Type service)
        {
            lock (_startedServices)
                return _startedServices.Contains(service);
        }

        /// <summary>
        /// One line: the tag, the text and the properties as {key=value, …}, line breaks made spaces.
        /// </summary>
        internal static void Print(string tag, string text, IDictionary<string, string> properties)
        {
            var pairs = properties == null ? string.Empty : string.Join(", ", properties.Select(p => $"{p.Key}={p.Value}"));
            var line = $"[{tag}] {text} {{{pairs}}}".Replace("\r\n", " ").Replace('\n', ' ').Replace('\r', ' ');
            Console.WriteLine(line);
        }
    }
}
