// Stand-in for Xamarin.Forms.Forms (Android): Init sets Device.PlatformServices (dispatching to the
// Android main looper, timers on it, the ticker of animations, named sizes, hashes, storage),
// Device.Info (the device's screen), the idiom, and registers the renderers, cells, effects, fonts
// and dependencies that the loaded assemblies export.
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Android.OS;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;

namespace Xamarin.Forms
{
    public static class Forms
    {
        public static bool IsInitialized { get; private set; }

        internal static Context ApplicationContext { get; private set; }

        public static void Init(Context activity, Bundle bundle)
        {
            ApplicationContext = activity.ApplicationContext;
            Device.PlatformServices = new AndroidPlatformServices(activity);
            Device.Info = new AndroidDeviceInfo(activity);
            // The idiom is always Phone and the flow direction always left to right here, unlike
            // Forms, which picks Tablet on large screens and follows the device's layout
            // direction.
            Device.SetIdiom(TargetIdiom.Phone);
            Device.SetFlowDirection(FlowDirection.LeftToRight);
            Ticker.SetDefault(null);

            if (!IsInitialized)
            {
                Registrar.RegisterAll(new[]
                {
                    typeof(ExportRendererAttribute),
                    typeof(ExportCellAttribute)
                });
            }

            IsInitialized = true;
        }

        class AndroidDeviceInfo : DeviceInfo
        {
            public AndroidDeviceInfo(Context formsActivity)
            {
                var display = formsActivity.Resources.DisplayMetrics;
                ScalingFactor = display.Density;
                PixelScreenSize = new Size(display.WidthPixels, display.HeightPixels);
                ScaledScreenSize = new Size(PixelScreenSize.Width / ScalingFactor, PixelScreenSize.Height / ScalingFactor);
                // The orientation is fixed at Portrait here, while Forms follows the device's
                // configuration.
                CurrentOrientation = DeviceOrientation.Portrait;
            }

            public override Size PixelScreenSize { get; }

            public override Size ScaledScreenSize { get; }

            public override double ScalingFactor { get; }
        }

        class AndroidPlatformServices : IPlatformServices
        {
            readonly Context _context;

            public AndroidPlatformServices(Context context) => _context = context;

            public bool IsInvokeRequired => Looper.MyLooper() != Looper.MainLooper;

            /// <summary>
            /// The theme is always Light here, unlike Forms, which follows the device's night mode.
            /// </summary>
            public OSAppTheme RequestedTheme => OSAppTheme.Light;

            public string RuntimePlatform => Device.Android;

            /// <summary>Always posted to the main looper, as on Android.</summary>
            public void BeginInvokeOnMainThread(Action action) => new Handler(Looper.MainLooper).Post(action);

            public Ticker CreateTicker() => new AndroidTicker();

            public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

            public string GetHash(string input) => GetMD5Hash(input);

            public string GetMD5Hash(string input)
            {
                using (var md5 = MD5.Create())
                {
                    var bytes = md5.ComputeHash(Encoding.UTF8.GetBytes(input));
                    return string.Concat(bytes.Select(b => b.ToString("x2")));
                }
            }

            /// <summary>Android's font sizes (sp).</summary>
            public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
            {
                switch (size)
                {
                    case NamedSize.Default:
                        return typeof(Entry).IsAssignableFrom(targetElementType) || typeof(Editor).IsAssignableFrom(targetElementType) ? 18 : 14;
                    case NamedSize.Micro:
                        return 10;
                    case NamedSize.Small:
                        return 14;
                    case NamedSize.Medium:
                        return 17;
                    case NamedSize.Large:
                        return 22;
                    case NamedSize.Body:
                        return 16;
                    case NamedSize.Caption:
                        return 12;
                    case NamedSize.Header:
                        return 96;
                    case NamedSize.Subtitle:
                        return 16;
                    case NamedSize.Title:
                        return 24;
                    default:
                        throw new ArgumentOutOfRangeException(nameof(size));
                }
            }

            public Color GetNamedColor(string name) => Color.Default;

            public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
            {
                using (var client = new HttpClient())
                {
                    var response = await client.GetAsync(uri, cancellationToken).ConfigureAwait(false);
                    if (!response.IsSuccessStatusCode)
                        return null;
                    var stream = new MemoryStream();
                    await response.Content.CopyToAsync(stream).ConfigureAwait(false);
                    stream.Position = 0;
                    return stream;
                }
            }

            public IIsolatedStorageFile GetUserStoreForApplication() => new DeviceIsolatedStorageFile();

            /// <summary>
            /// The URI is only written to the console here, unlike Forms, which starts an activity
            /// to view it.
            /// </summary>
            public void OpenUriAction(Uri uri) => Console.WriteLine($"[device] open {uri}");

            public void StartTimer(TimeSpan interval, Func<bool> callback)
            {
                var handler = new Handler(Looper.MainLooper);
                handler.PostDelayed(() =>
                {
                    if (callback())
                        StartTimer(interval, callback);
                }, (long)interval.TotalMilliseconds);
            }

            public void QuitApplication() => Log.Warning(nameof(AndroidPlatformServices), "Platform doesn't implement QuitApp");

            public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) =>
                Platform.Android.Platform.GetNativeSize(view, widthConstraint, heightConstraint);
        }

        /// <summary>Drives animations from the main looper, one frame every 16ms; with the device's animator
        /// duration scale at 0 (animations off) animations jump to their end, as on Android.</summary>
        class AndroidTicker : Ticker
        {
            bool _enabled;

            public override bool SystemEnabled =>
                Android.Provider.Settings.Global.GetFloat(ApplicationContext?.ContentResolver, Android.Provider.Settings.Global.AnimatorDurationScale, 1f) != 0f;

            protected override void EnableTimer()
            {
                _enabled = true;
                Frame();
            }

            protected override void DisableTimer() => _enabled = false;

            void Frame()
            {
                if (!_enabled)
                    return;
                SendSignals();
                new Handler(Looper.MainLooper).PostDelayed(Frame, 16);
            }
        }

        /// <summary>The app's isolated storage: a folder in the device dir.</summary>
        class DeviceIsolatedStorageFile : IIsolatedStorageFile
        {
            static string Root => Directory.CreateDirectory(Path.Combine(Xamarin.Essentials.FileSystem.DeviceDirectory, "isolated")).FullName;

            static string Full(string path) => Path.Combine(Root, path);

            public Task CreateDirectoryAsync(string path)
            {
                Directory.CreateDirectory(Full(path));
                return Task.CompletedTask;
            }

            public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));

            public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Full(path)));

            public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(Full(path))));

            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => Task.FromResult<Stream>(new FileStream(Full(path), mode, access));

            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share) => Task.FromResult<Stream>(new FileStream(Full(path), mode, access, share));
        }
    }
}
