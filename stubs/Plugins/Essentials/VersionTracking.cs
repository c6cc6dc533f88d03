// Stand-in for Xamarin.Essentials: VersionTracking and DeviceInfo (version "1.0" build "1" as AndroidManifest.xml says)
using System.Collections.Generic;
using System.Linq;

namespace Xamarin.Essentials
{
    public static class VersionTracking
    {
        const string VersionsKey = "VersionTracking.Versions", BuildsKey = "VersionTracking.Builds";

        public static string CurrentVersion => "1.0";
        public static string CurrentBuild => "1";

        /// <summary>Records the running version and build in the version history kept in the preferences.</summary>
        public static void Track()
        {
            Add(VersionsKey, CurrentVersion);
            Add(BuildsKey, CurrentBuild);
        }

        static void Add(string key, string value)
        {
            var history = new List<string>(Preferences.Get(key, string.Empty).Split('|').Where(s => s.Length > 0));
            if (history.Contains(value)) return;
            history.Add(value);
            Preferences.Set(key, string.Join("|", history));
        }
    }

    public static class DeviceInfo
    {
        public static string Model => "Android SDK built for x86_64";
    }
}
