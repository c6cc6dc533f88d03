// Stand-in for Mono.Android: Android.Graphics (Color, Bitmap sizes, Canvas, Paint, Matrix), drawables and Android.Media.ExifInterface; no image codec
using System;
using System.IO;

namespace Android.Graphics
{
    public struct Color
    {
        public Color(byte r, byte g, byte b, byte a) { R = r; G = g; B = b; A = a; }
        public Color(int argb) : this((byte)(argb >> 16), (byte)(argb >> 8), (byte)argb, (byte)(argb >> 24)) { }

        public byte R { get; }
        public byte G { get; }
        public byte B { get; }
        public byte A { get; }

        public int ToArgb() => A << 24 | R << 16 | G << 8 | B;

        public static Color LightGray => new Color(unchecked((int)0xFFD3D3D3));
    }

    public static class PorterDuff
    {
        public enum Mode { Clear, Src, Dst, SrcOver, SrcIn, SrcAtop, Multiply }
    }

    public class Paint
    {
        public enum Style { Fill, Stroke, FillAndStroke }

        public Color Color { get; set; }
        public float StrokeWidth { get; set; }
        public Style PaintStyle { get; private set; }

        public void SetStyle(Style style) => PaintStyle = style;
    }

    /// <summary>There is no screen: a canvas only counts what is drawn on it.</summary>
    public class Canvas
    {
        public int DrawCount { get; private set; }

        /// <summary>
        /// In this stub, the rectangle is only counted. Nothing is painted, and the paint's colour
        /// and style are ignored.
        /// </summary>
        public void DrawRect(float left, float top, float right, float bottom, Paint paint) => DrawCount++;
    }

    public sealed class Matrix : IDisposable
    {
        public float Rotation { get; private set; }

        public void SetRotate(float degrees) => Rotation = degrees;

        public void Dispose() { }
    }

    /// <summary>A bitmap's size and configuration; the stand-in has no image codec, so decoding and compressing are not supported.</summary>
    public sealed class Bitmap : IDisposable
    {
        public enum Config { Alpha8, Rgb565, Argb4444, Argb8888 }

        public enum CompressFormat { Jpeg, Png, Webp }

        Config _config = Config.Argb8888;

        internal Bitmap(int width, int height) { Width = width; Height = height; }

        public int Width { get; }
        public int Height { get; }

        public Config GetConfig() => _config;

        public Bitmap Copy(Config config, bool isMutable) => new Bitmap(Width, Height) { _config = config };

        /// <summary>
        /// Android throws when the area lies outside the source bitmap. This stub makes a bitmap of
        /// any size and ignores x and y.
        /// </summary>
        public static Bitmap CreateBitmap(Bitmap source, int x, int y, int width, int height) => new Bitmap(width, height);

        /// <summary>A quarter turn swaps the sides.</summary>
        public static Bitmap CreateBitmap(Bitmap source, int x, int y, int width, int height, Matrix m, bool filter) =>
            Math.Abs(m.Rotation % 180) == 90 ? new Bitmap(height, width) : new Bitmap(width, height);

        /// <summary>
        /// Android throws for a width or height of zero or less. This stub accepts any numbers as
        /// the new size.
        /// </summary>
        public static Bitmap CreateScaledBitmap(Bitmap src, int dstWidth, int dstHeight, bool filter) => new Bitmap(dstWidth, dstHeight);

        public bool Compress(CompressFormat format, int quality, Stream stream) => throw new NotSupportedException("The Android stand-in has no image codec.");

        public void Dispose() { }
    }

    public static class BitmapFactory
    {
        public class Options
        {
            public bool InJustDecodeBounds { get; set; }
            public int OutWidth { get; set; }
            public int OutHeight { get; set; }
        }

        public static Bitmap DecodeFile(string pathName) => throw new NotSupportedException("The Android stand-in has no image codec.");

        public static Bitmap DecodeFile(string pathName, Options opts) => throw new NotSupportedException("The Android stand-in has no image codec.");
    }
}

namespace Android.Graphics.Drawables
{
    public class Drawable { }

    public class ColorDrawable : Drawable
    {
        public ColorDrawable(Color color) { Color = color; }
        public Color Color { get; }
    }
}

namespace Android.Media
{
    public enum Orientation { Undefined = 0, Normal = 1, FlipHorizontal = 2, Rotate180 = 3, FlipVertical = 4, Transpose = 5, Rotate90 = 6, Transverse = 7, Rotate270 = 8 }

    public class ExifInterface
    {
        public const string TagOrientation = "Orientation";

        public ExifInterface(string filename) => throw new NotSupportedException("The Android stand-in has no image codec.");

        public int GetAttributeInt(string tag, int defaultValue) => defaultValue;
    }
}
