using System;
using Android.Content;
using Android.Graphics;
using Android.Media;
using Android.Runtime;
using ImageCircle.Forms.Plugin.Droid;
using Environment = Android.OS.Environment;

namespace FieldServiceApp.Droid.Helpers.Devices
{
	public static class ImageCrop
	{
		public static void RunSetup()
		{
			if (Android.Content.Res.Resources.System.Configuration.Orientation != Android.Content.Res.Orientation.Landscape)
				CircleImageRenderer.ForceOrientation(false);
		}

		/// <summary>
		/// Image Crop happens on file so as long as you spesify an image will be placed in your storage.
		/// </summary>
		/// <param name="oldPath">the image source passed from the media manager, replaced by the new optimized file path</param>
		/// <param name="imageWidth">Rendering width, use the ImageSource Width from your userpage</param>
		/// <param name="imageHeight">Rendering height, use the ImageSource Height from your userpage</param>
		/// <param name="CircleContainerSideSize">The width or height of your circle container from the same page</param>
		[Preserve(AllMembers = true)]
		public static void RunCrop(ref string oldPath, double imageWidth, double imageHeight, double CircleContainerSideSize)
		{
			// The bitmap is already upright, so the width and height below are the displayed
			// dimensions.
			Bitmap bmp                                   = BitmapHelper.RotateBitmapIfNecessary(oldPath);
            int originalWidth                            = bmp.Width;
            int originalHeight                           = bmp.Height;

            // When imageWidth equals imageHeight, both results take their second branch. For
            // example, a 3000x4000 original with a side of 200 gives a height of 150 and a width
            // of 266.67, which Convert.ToInt32 rounds to 267.
            var resultHeight = imageHeight < imageWidth ? // aspect fill on smaller
				(originalHeight * CircleContainerSideSize) / originalWidth :
				(originalWidth  * CircleContainerSideSize) / originalHeight;

			var resultWidth = imageWidth < imageHeight ?      // aspect fill on smaller
				(originalWidth  * CircleContainerSideSize) / originalHeight :
				(originalHeight * CircleContainerSideSize) / originalWidth;

            BitmapHelper.PerformCrop(bmp, Convert.ToInt32(resultWidth), Convert.ToInt32(resultHeight), CircleContainerSideSize, ref oldPath);
		}
	}

	[Preserve(AllMembers = true)]
	public static class BitmapHelper
	{
		/// <summary>
		/// Returns a new bitmap with the EXIF rotation applied. The file on disk is left unchanged.
		/// </summary>
		public static Bitmap RotateBitmapIfNecessary(string filePath)
		{
			ExifInterface exifInterface = new ExifInterface(filePath);
			int orientation = exifInterface.GetAttributeInt(ExifInterface.TagOrientation, (int)Orientation.Normal);
			var shouldBreakExif = false;

            if (orientation != (int)Orientation.Normal)
            {
            	// InJustDecodeBounds reads only the stored size without allocating pixels.
            	var bmOptions = new BitmapFactory.Options {InJustDecodeBounds = true};
            	BitmapFactory.DecodeFile(filePath, bmOptions);
            	// The flag is set when the stored bounds and the EXIF tag disagree on portrait or
            	// landscape.
            	if (bmOptions.OutWidth > bmOptions.OutHeight && orientation is (int)Orientation.Rotate180 or (int)Orientation.Rotate90 or (int)Orientation.Rotate270)
            	{
            		shouldBreakExif = true;
				}

                if (bmOptions.OutHeight > bmOptions.OutWidth && orientation is (int)Orientation.Normal or (int)Orientation.FlipHorizontal or (int)Orientation.Rotate180 or (int)Orientation.FlipVertical or (int)Orientation.Transverse or (int)Orientation.Rotate270 or (int)Orientation.Transpose)
                {
	                shouldBreakExif = true;
                }
            }

			Bitmap rotatedBitmap;
			using Bitmap originalBitmap = BitmapFactory.DecodeFile(filePath);
			// originalBitmap and the matrix are disposed when the method returns, so every branch
			// must produce a separate bitmap.
			using var matrix = new Matrix();
			switch (orientation)
			{
				case (int)Orientation.Rotate90:
					matrix.SetRotate(90);
					rotatedBitmap = Bitmap.CreateBitmap(originalBitmap, 0, 0, originalBitmap.Width, originalBitmap.Height,
						matrix, true);
					break;
				case (int)Orientation.Rotate180:
					matrix.SetRotate(180);
					rotatedBitmap = Bitmap.CreateBitmap(originalBitmap, 0, 0, originalBitmap.Width, originalBitmap.Height,
						matrix, true);
					break;
				case (int)Orientation.Rotate270:
					matrix.SetRotate(270);
					rotatedBitmap = Bitmap.CreateBitmap(originalBitmap, 0, 0, originalBitmap.Width, originalBitmap.Height,
						matrix, true);
					break;
				default:
					// A mutable copy keeps the returned bitmap independent of originalBitmap,
					// which is disposed on return.
					rotatedBitmap = originalBitmap.Copy(originalBitmap.GetConfig(), true);
					break;
			}

			// Scaling to height x width swaps the dimensions by stretching, not by rotating. For
			// example, 4000x3000 becomes 3000x4000.
			if (shouldBreakExif)
				rotatedBitmap = Bitmap.CreateScaledBitmap(rotatedBitmap, rotatedBitmap.Height, rotatedBitmap.Width, true);
			return rotatedBitmap;
		}

		/// <summary>
		/// Scales to a square, then cuts a region from its top-left corner. That region, including
		/// the extra 60, must fit inside the square or CreateBitmap throws.
		/// </summary>
		public static void PerformCrop(Bitmap bmp, int width, int height, double CircleContainerSideSize, ref string oldPath)
		{
			var containerHeight = 60;
			Bitmap scaled;
			if (width > width / (float)height)
			{
				float ratio = width / (float)height;
				scaled = Bitmap.CreateScaledBitmap(bmp, width, width, true);
				var bmpWidth = (int)CircleContainerSideSize;
				var bmpHeight = (bmpWidth * ratio) + containerHeight; // must take into account the added height to render the cog drawing.
				scaled = Bitmap.CreateBitmap(scaled, 0, 0, bmpWidth, (int)bmpHeight);
			}
			else
			{
				float ratio = height / (float)width;
				scaled = Bitmap.CreateScaledBitmap(bmp, height, height, true);
				var bmpHeight = (int)CircleContainerSideSize;
				var bmpWidth = (bmpHeight * ratio) + containerHeight;// must take into account the added height to render the cog drawing.
				scaled = Bitmap.CreateBitmap(scaled, 0, 0, (int)bmpWidth, bmpHeight);
			}

			CreateNewFile(scaled, ref oldPath);
		}

		public static void CreateNewFile(Bitmap bitmap, ref string oldPath)
		{
			// The source is deleted first. If saving fails afterwards, the original is gone and
			// oldPath still names it.
			System.IO.File.Delete(oldPath);
			var path = System.IO.Path.Combine(Environment.GetExternalStoragePublicDirectory(Environment.DirectoryPictures).AbsolutePath, "Temp");
			System.IO.Directory.CreateDirectory(path);
			// The file name is fixed, so each crop overwrites the previous JobPhoto.jpg.
			path = System.IO.Path.Combine(path, "JobPhoto" + ".jpg");
			using (var os = System.IO.File.Create(path))
			{
				bitmap.Compress(Bitmap.CompressFormat.Jpeg, 99, os); // the less this number the more blury the image will be
			}
			// The caller's path now points at the new JPEG.
			oldPath = path;
		}
	}
}
