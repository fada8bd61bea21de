// Stand-in for Xamarin.Essentials.DeviceInfo, DeviceDisplay and Connectivity: the device is an
// Android phone whose screen is the one stubs/Android reports, and it is online.
using System;

namespace Xamarin.Essentials
{
    public static class DeviceInfo
    {
        /// <summary>
        /// These are fixed values, whatever the device; Xamarin.Essentials reads the platform and
        /// idiom from the running device.
        /// </summary>
        public static DevicePlatform Platform => DevicePlatform.Android;

        public static DeviceIdiom Idiom => DeviceIdiom.Phone;
    }

    public readonly struct DevicePlatform : IEquatable<DevicePlatform>
    {
        readonly string _platform;

        DevicePlatform(string platform) => _platform = platform;

        public static DevicePlatform Android { get; } = new DevicePlatform("Android");

        public static DevicePlatform iOS { get; } = new DevicePlatform("iOS");

        public static bool operator ==(DevicePlatform left, DevicePlatform right) => left.Equals(right);

        public static bool operator !=(DevicePlatform left, DevicePlatform right) => !left.Equals(right);

        public bool Equals(DevicePlatform other) => string.Equals(_platform, other._platform);

        public override bool Equals(object obj) => obj is DevicePlatform other && Equals(other);

        public override int GetHashCode() => _platform?.GetHashCode() ?? 0;

        public override string ToString() => _platform ?? string.Empty;
    }

    public readonly struct DeviceIdiom : IEquatable<DeviceIdiom>
    {
        readonly string _deviceIdiom;

        DeviceIdiom(string deviceIdiom) => _deviceIdiom = deviceIdiom;

        public static DeviceIdiom Phone { get; } = new DeviceIdiom("Phone");

        public static bool operator ==(DeviceIdiom left, DeviceIdiom right) => left.Equals(right);

        public static bool operator !=(DeviceIdiom left, DeviceIdiom right) => !left.Equals(right);

        public bool Equals(DeviceIdiom other) => string.Equals(_deviceIdiom, other._deviceIdiom);

        public override bool Equals(object obj) => obj is DeviceIdiom other && Equals(other);

        public override int GetHashCode() => _deviceIdiom?.GetHashCode() ?? 0;

        public override string ToString() => _deviceIdiom ?? string.Empty;
    }

    public static class DeviceDisplay
    {
        /// <summary>The screen that the Android resources of the device describe.</summary>
        public static DisplayInfo MainDisplayInfo
        {
            get
            {
                var metrics = Android.Content.Res.Resources.System.DisplayMetrics;
                return new DisplayInfo(metrics.WidthPixels, metrics.HeightPixels, metrics.Density);
            }
        }
    }

    public readonly struct DisplayInfo
    {
        public DisplayInfo(double width, double height, double density)
        {
            Width = width;
            Height = height;
            Density = density;
        }

        public double Width { get; }

        public double Height { get; }

        public double Density { get; }
    }

    public enum NetworkAccess
    {
        Unknown = 0,
        None = 1,
        Local = 2,
        ConstrainedInternet = 3,
        Internet = 4
    }

    public static class Connectivity
    {
        /// <summary>
        /// This is always Internet in the stub, so offline paths never run; Xamarin.Essentials
        /// reports the device's current network, such as None when it is offline.
        /// </summary>
        public static NetworkAccess NetworkAccess => NetworkAccess.Internet;
    }
}
