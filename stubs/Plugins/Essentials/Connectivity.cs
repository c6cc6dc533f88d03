// Stand-in for Xamarin.Essentials: Connectivity, a network state the device stand-in switches with SetNetworkAccess
using System;
using System.Collections.Generic;

namespace Xamarin.Essentials
{
    public enum NetworkAccess { Unknown = 0, None = 1, Local = 2, ConstrainedInternet = 3, Internet = 4 }

    public enum ConnectionProfile { Unknown = 0, Bluetooth = 1, Cellular = 2, Ethernet = 3, WiFi = 4 }

    public class ConnectivityChangedEventArgs : EventArgs
    {
        public ConnectivityChangedEventArgs(NetworkAccess access, IEnumerable<ConnectionProfile> connectionProfiles)
        {
            NetworkAccess = access;
            ConnectionProfiles = connectionProfiles;
        }

        public NetworkAccess NetworkAccess { get; }
        public IEnumerable<ConnectionProfile> ConnectionProfiles { get; }
    }

    public static class Connectivity
    {
        public static NetworkAccess NetworkAccess { get; private set; } = NetworkAccess.Internet;

        /// <summary>The device is on WiFi while it has Internet access, on nothing otherwise.</summary>
        public static IEnumerable<ConnectionProfile> ConnectionProfiles =>
            NetworkAccess == NetworkAccess.None ? new ConnectionProfile[0] : new[] { ConnectionProfile.WiFi };

        public static event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged;

        /// <summary>Device hook (`online`/`offline`): changes the state and, as Android's broadcast does, raises ConnectivityChanged on the main thread.</summary>
        public static void SetNetworkAccess(NetworkAccess access)
        {
            if (access == NetworkAccess) return;
            NetworkAccess = access;
            var args = new ConnectivityChangedEventArgs(access, ConnectionProfiles);
            Xamarin.Forms.Device.BeginInvokeOnMainThread(() => ConnectivityChanged?.Invoke(null, args));
        }
    }
}
