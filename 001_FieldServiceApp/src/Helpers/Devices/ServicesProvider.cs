/*
 * Android implementations registered with DependencyService: a fixed badge circle size, closing
 * the app by finishing the current activity's task affinity, path and file-copy helpers, and a
 * chooser that accepts any file type.
 */
using System;
using System.IO;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Provider;
using Xamarin.Forms;
using Xamarin.Essentials;
using FieldServiceApp.Helpers.Devices;
using FieldServiceApp.Helpers.Interfaces;

[assembly: Dependency(typeof(FileAccessHelper))]
[assembly: Dependency(typeof(MultipleContentSelector))]
[assembly: Dependency(typeof(CloseApplication))]
[assembly: Dependency(typeof(BadgeCircleProvider))]
namespace FieldServiceApp.Helpers.Devices
{
    public class BadgeCircleProvider
    {
        /// <summary>
        /// The width is ignored; the size is always 75.
        /// </summary>
        public int GetCircleSize(double width) => 75;
    }

    public class CloseApplication : ICloseApplication
	{
		public void CloseApp()
		{
			Platform.CurrentActivity.FinishAffinity();
		}
	}

	public class FileAccessHelper
	{
		/// <summary>
		/// If the public Documents directory is null, the null-conditional gives null, and
		/// concatenation then yields just the separator.
		/// </summary>
		public string GetDocumentsDirectory() => Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryDocuments)?.AbsolutePath + Java.IO.File.Separator;

		public string FindFileExtension(string path) => Path.GetExtension(path);

		public string FileName(string path) =>  Path.GetFileName(path);

		public string CreateNewFilePath(string filePath) =>
			Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), filePath);

		public bool Exists(string path)
		{
			return File.Exists(path);
		}

		public void Copy(string fromPath, string toPath)
		{
			// An existing destination is left as it is; the copy is skipped rather than
			// overwriting it.
			if (File.Exists(toPath)) return;
			using var stream = File.OpenRead(fromPath);
			using Stream outputStream = File.Create(toPath);
			stream.CopyTo(outputStream);
		}
	}

	public class MultipleContentSelector
	{
		public void Invoke()
		{
			var imageIntent = new Intent();
			imageIntent.SetType("*/*");
			imageIntent.SetAction(Intent.ActionGetContent);
			// The chosen file comes back to the current activity's result handling with request
			// code 1000.
			Platform.CurrentActivity.StartActivityForResult(Intent.CreateChooser(imageIntent, "Select File"), 1000);
		}
	}
}
