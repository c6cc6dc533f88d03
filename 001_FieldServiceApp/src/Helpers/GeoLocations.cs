using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using FieldServiceApp.Helpers.Swagger.Model;
using FieldServiceApp.Models;
using Xamarin.Essentials;

namespace FieldServiceApp.Helpers
{
    /// <summary>
    /// The GPS position of the device.
    /// </summary>
    public static class GeoLocations
    {
        /// <summary>
        /// Asks the user for the location permission.
        /// </summary>
        public static async void SetGeoLocationPermission()
        {
            // async void lets callers neither await this nor catch its exceptions.
            await Permissions.CheckAndRequestPermissionAsync(new Xamarin.Essentials.Permissions.LocationWhenInUse()).ConfigureAwait(false);
        }

        /// <summary>
        /// Gets the current location, or null when it is not available.
        /// </summary>
        /// <param name="accurate">true for a new fix with the best accuracy; false allows the last known location.</param>
        public static async Task<Location> GetGeoLocation(bool accurate = false)
        {
            try
            {
                // accurate skips the cached location and always asks for a new fix.
                var location = accurate ? null : await Geolocation.GetLastKnownLocationAsync().ConfigureAwait(false);
                return location ?? await Geolocation.GetLocationAsync(new GeolocationRequest(accurate ? GeolocationAccuracy.Best : GeolocationAccuracy.Medium)).ConfigureAwait(false);
            }
            catch (Exception)
            {
                // Every exception, such as denied permission or disabled location, becomes null.
                return null;
            }
        }

        /// <summary>
        /// Writes the current location into the ActivityLongitude and ActivityLatitude fields of a record that has them.
        /// </summary>
        public static async Task<List<FieldTemplateItem>> Update(List<FieldTemplateItem> fields)
        {
            var longitude = fields?.FirstOrDefault(x => x.Name == "ActivityLongitude");
            var latitude = fields?.FirstOrDefault(x => x.Name == "ActivityLatitude");
            // Records with neither field skip the location query entirely.
            if (longitude == null && latitude == null) return fields;

            var location = await GetGeoLocation().ConfigureAwait(false);
            if (location == null) return fields;

            // Values use the CSM culture's decimal separator; 8.5 in a culture with a comma
            // becomes "8,5".
            var culture = CultureInfo.GetCultureInfo(StaticData.ActiveServiceInfo.CsmCulture);
            if (longitude != null)
            {
                longitude.Value = location.Longitude.ToString(culture);
                longitude.Dirty = true;
            }
            if (latitude != null)
            {
                latitude.Value = location.Latitude.ToString(culture);
                latitude.Dirty = true;
            }
            return fields;
        }
    }
}
