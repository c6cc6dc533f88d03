// Stand-in for Xamarin.Essentials: Location, Placemark and Geolocation (the device's position from env FSA_LOCATION "lat,lon", default 0,0;
// "off" is location services switched off: a new position fails with FeatureNotEnabledException, as on a phone)
using System;
using System.Globalization;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public class Location
    {
        public Location(double latitude, double longitude) { Latitude = latitude; Longitude = longitude; Timestamp = DateTimeOffset.UtcNow; }

        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public double? Altitude { get; set; }
        public double? Accuracy { get; set; }
        public DateTimeOffset Timestamp { get; set; }
    }

    public class Placemark
    {
        public string Thoroughfare { get; set; }
        public string Locality { get; set; }
    }

    public enum GeolocationAccuracy { Default = 0, Lowest = 1, Low = 2, Medium = 3, High = 4, Best = 5 }

    public class GeolocationRequest
    {
        public GeolocationRequest(GeolocationAccuracy accuracy) { DesiredAccuracy = accuracy; }

        public GeolocationAccuracy DesiredAccuracy { get; set; }
    }

    public class FeatureNotEnabledException : InvalidOperationException { }

    public static class Geolocation
    {
        public static Task<Location> GetLocationAsync() => Off ? Task.FromException<Location>(new FeatureNotEnabledException()) : Task.FromResult(Current());
        /// <summary>
        /// The request is ignored, so DesiredAccuracy has no effect here; Essentials passes it on
        /// to the platform's location request.
        /// </summary>
        public static Task<Location> GetLocationAsync(GeolocationRequest request) => GetLocationAsync();
        /// <summary>
        /// In Essentials this can give null when no position is cached.
        /// </summary>
        public static Task<Location> GetLastKnownLocationAsync() => Task.FromResult(Current());

        static bool Off => Environment.GetEnvironmentVariable("FSA_LOCATION") == "off";

        static Location Current()
        {
            var parts = (Environment.GetEnvironmentVariable("FSA_LOCATION") ?? "0,0").Split(',');
            return new Location(double.Parse(parts[0], CultureInfo.InvariantCulture), double.Parse(parts[1], CultureInfo.InvariantCulture));
        }
    }
}
