// Stand-in for Xamarin.Essentials: Launcher, Map, Email and PhoneDialer; what the app hands to other apps is kept in Launcher.OpenedUris for the device to show
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public class FeatureNotSupportedException : NotSupportedException { }

    public static class Launcher
    {
        /// <summary>Every URI the app asked another app to open, oldest first.</summary>
        public static IList<string> OpenedUris { get; } = new List<string>();

        public static Task OpenAsync(string uri)
        {
            lock (OpenedUris) OpenedUris.Add(uri);
            return Task.CompletedTask;
        }
    }

    public enum NavigationMode { None = 0, Default = 1, Bicycling = 2, Driving = 3, Transit = 4, Walking = 5 }

    public class MapLaunchOptions
    {
        public string Name { get; set; }
        public NavigationMode NavigationMode { get; set; }
    }

    public static class Map
    {
        /// <summary>Builds the geo / google.navigation intent URI as Essentials does on Android.</summary>
        public static Task OpenAsync(double latitude, double longitude, MapLaunchOptions options)
        {
            var at = string.Format(CultureInfo.InvariantCulture, "{0},{1}", latitude, longitude);
            return Launcher.OpenAsync(options.NavigationMode == NavigationMode.None
                ? $"geo:{at}?q={at}({Uri.EscapeDataString(options.Name ?? string.Empty)})"
                : $"google.navigation:q={at}");
        }

        public static Task OpenAsync(Placemark placemark, MapLaunchOptions options)
        {
            var address = Uri.EscapeDataString(string.Join(" ", new[] { placemark.Thoroughfare, placemark.Locality }.Where(s => !string.IsNullOrWhiteSpace(s))));
            return Launcher.OpenAsync(options.NavigationMode == NavigationMode.None ? $"geo:0,0?q={address}" : $"google.navigation:q={address}");
        }
    }

    public class EmailMessage
    {
        public string Subject { get; set; }
        public string Body { get; set; }
        public List<string> To { get; set; } = new List<string>();
    }

    public static class Email
    {
        /// <summary>Hands a mailto: URI to the mail app.</summary>
        public static Task ComposeAsync(EmailMessage message) =>
            Launcher.OpenAsync($"mailto:{string.Join(",", message.To ?? new List<string>())}?subject={Uri.EscapeDataString(message.Subject ?? string.Empty)}&body={Uri.EscapeDataString(message.Body ?? string.Empty)}");
    }

    public static class PhoneDialer
    {
        /// <summary>Hands a tel: URI to the dialer.</summary>
        public static void Open(string number) => Launcher.OpenAsync("tel:" + Uri.EscapeDataString(number));
    }
}
