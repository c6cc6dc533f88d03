/*
 * Android IFileHelper implementation, registered with DependencyService, that joins a file name
 * onto the app's personal folder.
 */
using System;
using System.IO;
using Xamarin.Forms;
using FieldServiceApp.Helpers.Interfaces;

[assembly: Dependency(typeof(FieldServiceApp.Droid.Helpers.Devices.FileHelper))]
namespace FieldServiceApp.Droid.Helpers.Devices
{
	public class FileHelper :IFileHelper 
	{
		public string GetLocalFilePath(string filename)
		{
			var path = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
			// For example, "data.db" becomes the personal folder path followed by data.db.
			return Path.Combine(path, filename);
		}
	}
}
