// Stand-in for Xamarin.Essentials: FileSystem, the app's data folder (env FSA_DATA_DIR, default ./FieldServiceAppData)
using System;
using System.IO;

namespace Xamarin.Essentials
{
    public static class FileSystem
    {
        /// <summary>The app's private files folder; created on first use.</summary>
        public static string AppDataDirectory
        {
            get
            {
                var dir = Environment.GetEnvironmentVariable("FSA_DATA_DIR");
                if (string.IsNullOrEmpty(dir)) dir = Path.Combine(Directory.GetCurrentDirectory(), "FieldServiceAppData");
                Directory.CreateDirectory(dir);
                return Path.GetFullPath(dir);
            }
        }
    }
}
