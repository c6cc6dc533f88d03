using System.Globalization;
using System.Threading.Tasks;
using FieldServiceApp.Models;
using Xamarin.Essentials;

namespace FieldServiceApp.Helpers
{
    /// <summary>
    /// Opens the maps application with directions to a place.
    /// </summary>
    public class Navigation
    {
        private readonly string _longitude;
        private readonly string _latitude;
        private readonly Placemark _placemark;

        /// <param name="longitude">The longitude as stored in Lannevia (in the culture of the server).</param>
        /// <param name="latitude">The latitude as stored in Lannevia.</param>
        /// <param name="placemark">The address, used when there are no coordinates.</param>
        public Navigation(string longitude, string latitude, Placemark placemark)
        {
            _longitude = longitude;
            _latitude = latitude;
            _placemark = placemark;
        }

        public async Task StartNavigation()
        {
            var options = new MapLaunchOptions { NavigationMode = NavigationMode.Driving };
            // Coordinates are parsed in the server's culture, e.g. "4,35" reads as 4.35 under a
            // culture that uses a decimal comma.
            var culture = CultureInfo.GetCultureInfo(StaticData.ActiveServiceInfo.CsmCulture);
            try
            {
                // Text that does not parse, or a point of 0,0, counts as no coordinates and falls
                // back to the placemark address.
                if (double.TryParse(_longitude, NumberStyles.Float, culture, out var longitude) &&
                    double.TryParse(_latitude, NumberStyles.Float, culture, out var latitude) &&
                    (longitude != 0 || latitude != 0))
                    await Map.OpenAsync(latitude, longitude, options).ConfigureAwait(false);
                else
                    await Map.OpenAsync(_placemark, options).ConfigureAwait(false);
            }
            catch (FeatureNotSupportedException)
            {
                Display.DisplayMessage("Navigation Failed!", "No maps application is available on this device", "OK");
            }
        }
    }
}
