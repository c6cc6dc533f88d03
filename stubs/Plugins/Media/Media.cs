// Stand-in for Xam.Plugin.Media: CrossMedia.Current; the camera and the gallery hand over the file the device stand-in names in CrossMedia.NextPhotoPath
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Plugin.Media.Abstractions;
using Xamarin.Essentials;

namespace Plugin.Media.Abstractions
{
    public enum PhotoSize { Small, Medium, Large, Full, Custom, MaxWidthHeight }

    public enum CameraDevice { Rear, Front }

    public class StoreMediaOptions
    {
        public string Name { get; set; }
    }

    public class StoreCameraMediaOptions : StoreMediaOptions
    {
        public CameraDevice DefaultCamera { get; set; }
        public PhotoSize PhotoSize { get; set; } = PhotoSize.Full;
        public int CompressionQuality { get; set; } = 100;
        public int? MaxWidthHeight { get; set; }
    }

    public class PickMediaOptions
    {
        public PhotoSize PhotoSize { get; set; } = PhotoSize.Full;
        public int CompressionQuality { get; set; } = 100;
        public int? MaxWidthHeight { get; set; }
    }

    public sealed class MediaFile
    {
        readonly Func<Stream> _streamGetter;

        public MediaFile(string path, Func<Stream> streamGetter)
        {
            Path = path;
            _streamGetter = streamGetter;
        }

        public string Path { get; }

        public Stream GetStream() => _streamGetter();
    }

    public interface IMedia
    {
        Task<bool> Initialize();
        bool IsTakePhotoSupported { get; }
        bool IsPickPhotoSupported { get; }
        Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options, CancellationToken token = default);
        Task<MediaFile> PickPhotoAsync(PickMediaOptions options = null, CancellationToken token = default);
    }
}

namespace Plugin.Media
{
    public static class CrossMedia
    {
        public static IMedia Current { get; } = new MediaImplementation();

        /// <summary>Device hook (`photo <file>`): the picture the next camera shot or gallery pick returns; null means the user cancels. Used once.</summary>
        public static string NextPhotoPath { get => _nextPhotoPath; set => _nextPhotoPath = value; }
        static string _nextPhotoPath;

        internal static string TakeNextPhoto() => Interlocked.Exchange(ref _nextPhotoPath, null);
    }

    class MediaImplementation : IMedia
    {
        public Task<bool> Initialize() => Task.FromResult(true);
        public bool IsTakePhotoSupported => true;
        public bool IsPickPhotoSupported => true;

        /// <summary>Stores the shot as Pictures/Name in the data folder (a "_1"... suffix when the name is taken), as the plug-in does.</summary>
        public Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options, CancellationToken token = default)
        {
            var source = CrossMedia.TakeNextPhoto();
            if (source == null) return Task.FromResult<MediaFile>(null);
            var folder = Path.Combine(FileSystem.AppDataDirectory, "Pictures");
            Directory.CreateDirectory(folder);
            var name = Path.GetFileNameWithoutExtension(options.Name ?? "IMG_" + DateTime.Now.ToString("yyyyMMdd_HHmmss"));
            var path = Path.Combine(folder, name + ".jpg");
            for (var i = 1; File.Exists(path); i++) path = Path.Combine(folder, $"{name}_{i}.jpg");
            // The file is copied unchanged, and PhotoSize, CompressionQuality, MaxWidthHeight and
            // DefaultCamera are ignored, unlike the plug-in, which resizes and compresses the
            // shot.
            File.Copy(source, path);
            return Task.FromResult(new MediaFile(path, () => File.OpenRead(path)));
        }

        public Task<MediaFile> PickPhotoAsync(PickMediaOptions options = null, CancellationToken token = default)
        {
            var source = CrossMedia.TakeNextPhoto();
            // The options and token are ignored and the picked file is handed over as it is,
            // whereas the plug-in resizes and compresses it as PickMediaOptions say.
            return Task.FromResult(source == null ? null : new MediaFile(source, () => File.OpenRead(source)));
        }
    }
}
