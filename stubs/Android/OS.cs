// Stand-in for Mono.Android: Android.OS (Bundle, Build, Environment), Android.Util.Log, Android.Runtime, Android.Provider and Java.IO.File
using System;
using System.IO;

namespace Android.OS
{
    public class Bundle { }

    public enum BuildVersionCodes { Lollipop = 21, O = 26, Q = 29 }

    public static class Build
    {
        public static class VERSION
        {
            /// <summary>The stand-in device runs Android 10.</summary>
            public static BuildVersionCodes SdkInt => BuildVersionCodes.Q;
        }
    }

    public static class Environment
    {
        public const string DirectoryPictures = "Pictures";
        public const string DirectoryDocuments = "Documents";

        /// <summary>Shared storage is the "storage" folder inside the data folder.</summary>
        public static Java.IO.File GetExternalStoragePublicDirectory(string type) =>
            new Java.IO.File(Path.Combine(Xamarin.Essentials.FileSystem.AppDataDirectory, "storage", type));
    }
}

namespace Java.IO
{
    public class File
    {
        public static readonly string Separator = "/";

        public File(string path) { AbsolutePath = System.IO.Path.GetFullPath(path); }

        public string AbsolutePath { get; }
    }
}

namespace Android.Util
{
    public static class Log
    {
        /// <summary>Logcat is standard error.</summary>
        public static int Debug(string tag, string msg)
        {
            Console.Error.WriteLine($"D/{tag}: {msg}");
            return 0;
        }
    }
}

namespace Android.Runtime
{
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public sealed class GeneratedEnumAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.All)]
    public sealed class PreserveAttribute : Attribute
    {
        public bool AllMembers;
        public bool Conditional;
    }

    public static class ResourceIdManager
    {
        /// <summary>Merges library resource ids into the app's Resource class; the stand-in libraries bring no resources to merge.</summary>
        public static void UpdateIdValues() { }
    }
}

namespace Android.Provider
{
    public static class MediaStore
    {
        public const string ActionImageCapture = "android.media.action.IMAGE_CAPTURE";
    }
}
