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
			var pictureByteSteam = (Byte[]) value;
			if (pictureByteSteam == null)
			{
				return null;
			}
			var image = ImageSource.FromStream(() => new MemoryStream(pictureByteSteam));
			return image;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return null;
		}
	}
}
