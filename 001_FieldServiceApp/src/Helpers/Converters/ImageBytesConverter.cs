/*
 * Binding converter that turns a byte array into an ImageSource, opening a new MemoryStream over
 * the bytes whenever the stream is requested; converting back always gives null.
 */
using System;
using System.Globalization;
using System.IO;
using Xamarin.Forms;

namespace FieldServiceApp.Helpers.Converters
{
	public class ImageBytesConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (value == null) return null;
			// A value of any other type makes this cast throw InvalidCastException.
			var pictureBytes = (Byte[]) value;
			if (pictureBytes == null)
			{
				return null;
			}
			return ImageSource.FromStream(() => new MemoryStream(pictureBytes));
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return null;
		}
	}
}
