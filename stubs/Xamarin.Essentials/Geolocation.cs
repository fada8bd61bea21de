// Stand-in for Xamarin.Essentials.Geolocation: the device's position is the setting
// GARBEREX_DEVICE_LOCATION ("lat,lon"); unset, the phone's location service is off.
using System;
using System.Globalization;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class Geolocation
    {
        /// <summary>The last fix of the device, or null when its location service is off.</summary>
        public static Task<Location> GetLastKnownLocationAsync() => Task.FromResult(DeviceLocation());

        public static Task<Location> GetLocationAsync() => GetLocationAsync(new GeolocationRequest());

        /// <summary>A fresh fix; with the location service off it throws FeatureNotEnabledException, as a phone does.</summary>
        public static Task<Location> GetLocationAsync(GeolocationRequest request)
        {
            // DesiredAccuracy is ignored here; Xamarin.Essentials passes it to the platform's
            // location provider.
            var location = DeviceLocation();
            if (location == null)
                throw new FeatureNotEnabledException("Location services are not enabled on device.");
            return Task.FromResult(location);
        }

        static Location DeviceLocation()
        {
            var setting = Environment.GetEnvironmentVariable("GARBEREX_DEVICE_LOCATION");
            if (string.IsNullOrWhiteSpace(setting))
                return null;

            // A setting with no comma, or with text that is not a number, throws from the parsing
            // here rather than a Xamarin.Essentials exception.
            var parts = setting.Split(',');
            return new Location(
                double.Parse(parts[0].Trim(), CultureInfo.InvariantCulture),
                double.Parse(parts[1].Trim(), CultureInfo.InvariantCulture));
        }
    }

    public class Location
    {
        public Location(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
            // Every call stamps the current time, so even the last known location looks fresh;
            // Xamarin.Essentials gives the time the fix was taken.
            Timestamp = DateTimeOffset.UtcNow;
        }

        public double Latitude { get; set; }

        public double Longitude { get; set; }

        public DateTimeOffset Timestamp { get; set; }
    }

    public enum GeolocationAccuracy
    {
        Default = 0,
        Lowest = 1,
        Low = 2,
        Medium = 3,
        High = 4,
        Best = 5
    }

    public class GeolocationRequest
    {
        public GeolocationRequest() : this(GeolocationAccuracy.Default) { }

        public GeolocationRequest(GeolocationAccuracy accuracy) => DesiredAccuracy = accuracy;

        public GeolocationAccuracy DesiredAccuracy { get; set; }
    }

    public class FeatureNotSupportedException : NotSupportedException
    {
        public FeatureNotSupportedException() { }

        public FeatureNotSupportedException(string message) : base(message) { }
    }

    public class FeatureNotEnabledException : InvalidOperationException
    {
        public FeatureNotEnabledException() { }

        public FeatureNotEnabledException(string message) : base(message) { }
    }

    public class PermissionException : UnauthorizedAccessException
    {
        public PermissionException(string message) : base(message) { }
    }
}
