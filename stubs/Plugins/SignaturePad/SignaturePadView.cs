// Stand-in for SignaturePad.Forms: SignaturePadView keeping the strokes drawn (device `sign` calls DrawStroke) and giving them as a real PNG
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace SignaturePad.Forms
{
    public enum SignatureImageFormat { Png, Jpeg }

    public class SignaturePadView : Grid
    {
        public static readonly BindableProperty StrokeColorProperty = BindableProperty.Create(nameof(StrokeColor), typeof(Color), typeof(SignaturePadView), Color.Black);
        public static readonly BindableProperty StrokeWidthProperty = BindableProperty.Create(nameof(StrokeWidth), typeof(float), typeof(SignaturePadView), 2f);
        /// <summary>
        /// SignatureLineColor and PromptText are only stored, so no signature line or prompt
        /// appears, unlike SignaturePad.Forms, which shows both on the pad.
        /// </summary>
        public static readonly BindableProperty SignatureLineColorProperty = BindableProperty.Create(nameof(SignatureLineColor), typeof(Color), typeof(SignaturePadView), Color.Gray);
        public static readonly BindableProperty PromptTextProperty = BindableProperty.Create(nameof(PromptText), typeof(string), typeof(SignaturePadView), "X");

        readonly List<Point[]> _strokes = new List<Point[]>();
        readonly Label _caption = new Label();
        readonly Button _clear = new Button { IsVisible = false };

        public SignaturePadView()
        {
            _clear.Clicked += (sender, e) => Clear();
            Children.Add(_caption);
            Children.Add(_clear);
        }

        public Color StrokeColor { get => (Color)GetValue(StrokeColorProperty); set => SetValue(StrokeColorProperty, value); }
        public float StrokeWidth { get => (float)GetValue(StrokeWidthProperty); set => SetValue(StrokeWidthProperty, value); }
        public Color SignatureLineColor { get => (Color)GetValue(SignatureLineColorProperty); set => SetValue(SignatureLineColorProperty, value); }
        public string PromptText { get => (string)GetValue(PromptTextProperty); set => SetValue(PromptTextProperty, value); }

        public string CaptionText { get => _caption.Text; set => _caption.Text = value; }
        public string ClearText { get => _clear.Text; set => _clear.Text = value; }
        public Color ClearTextColor { get => _clear.TextColor; set => _clear.TextColor = value; }
        public double ClearFontSize { get => _clear.FontSize; set => _clear.FontSize = value; }

        public bool IsBlank => _strokes.Count == 0;

        /// <summary>Device hook (`sign`): the finger draws one stroke through these points (view units).</summary>
        public void DrawStroke(IEnumerable<Point> points)
        {
            _strokes.Add(points.ToArray());
            _clear.IsVisible = true;
        }

        public void Clear()
        {
            _strokes.Clear();
            _clear.IsVisible = false;
        }

        /// <summary>The strokes drawn in strokeColor on fillColor, as a PNG; trim crops to the strokes. Null when blank.</summary>
        public Task<Stream> GetImageStreamAsync(SignatureImageFormat format, Color strokeColor, Color fillColor, bool keepAspect = true, bool trim = true)
        {
            // Unlike SignaturePad.Forms, Jpeg throws here, and keepAspect is ignored.
            if (format != SignatureImageFormat.Png) throw new NotSupportedException("The stand-in writes PNG only.");
            if (IsBlank) return Task.FromResult<Stream>(null);
            var all = _strokes.SelectMany(s => s).ToList();
            var pad = Math.Max(1, StrokeWidth);
            double left = trim ? all.Min(p => p.X) - pad : 0, top = trim ? all.Min(p => p.Y) - pad : 0;
            int width = (int)Math.Ceiling((trim ? all.Max(p => p.X) + pad : Math.Max(Width, all.Max(p => p.X) + pad)) - left);
            int height = (int)Math.Ceiling((trim ? all.Max(p => p.Y) + pad : Math.Max(Height, all.Max(p => p.Y) + pad)) - top);

            var pixels = new byte[width * height * 4];
            for (var i = 0; i < pixels.Length; i += 4) SetRgba(pixels, i, fillColor);
            var radius = StrokeWidth / 2.0;
            foreach (var stroke in _strokes)
                for (var s = 0; s < stroke.Length; s++)
                {
                    var a = stroke[s]; var b = stroke[Math.Min(s + 1, stroke.Length - 1)];
                    var steps = Math.Max(1, (int)(Math.Sqrt((b.X - a.X) * (b.X - a.X) + (b.Y - a.Y) * (b.Y - a.Y)) * 2));
                    for (var t = 0; t <= steps; t++)
                        Stamp(pixels, width, height, a.X + (b.X - a.X) * t / steps - left, a.Y + (b.Y - a.Y) * t / steps - top, radius, strokeColor);
                }
            return Task.FromResult<Stream>(new MemoryStream(Png(pixels, width, height)));
        }

        static void Stamp(byte[] pixels, int width, int height, double cx, double cy, double r, Color color)
        {
            for (var y = (int)Math.Floor(cy - r); y <= (int)Math.Ceiling(cy + r); y++)
                for (var x = (int)Math.Floor(cx - r); x <= (int)Math.Ceiling(cx + r); x++)
                    if (x >= 0 && y >= 0 && x < width && y < height && (x + 0.5 - cx) * (x + 0.5 - cx) + (y + 0.5 - cy) * (y + 0.5 - cy) <= Math.Max(r * r, 0.5))
                        SetRgba(pixels, (y * width + x) * 4, color);
        }

        static void SetRgba(byte[] pixels, int i, Color c)
        {
            pixels[i] = (byte)(c.R * 255); pixels[i + 1] = (byte)(c.G * 255); pixels[i + 2] = (byte)(c.B * 255); pixels[i + 3] = (byte)(c.A * 255);
        }

        /// <summary>An 8-bit RGBA PNG: IHDR, one zlib IDAT (filter 0 rows), IEND.</summary>
        static byte[] Png(byte[] rgba, int width, int height)
        {
            var raw = new MemoryStream();
            using (var z = new ZLibStream(raw, CompressionLevel.Optimal, true))
                for (var y = 0; y < height; y++)
                {
                    z.WriteByte(0);
                    z.Write(rgba, y * width * 4, width * 4);
                }
            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            var header = new byte[13];
            BigEndian(header, 0, (uint)width); BigEndian(header, 4, (uint)height);
            header[8] = 8; header[9] = 6;
            Chunk(png, "IHDR", header);
            Chunk(png, "IDAT", raw.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static void Chunk(Stream png, string type, byte[] data)
        {
            var buffer = new byte[data.Length + 12];
            BigEndian(buffer, 0, (uint)data.Length);
            Encoding.ASCII.GetBytes(type, 0, 4, buffer, 4);
            data.CopyTo(buffer, 8);
            var crc = 0xFFFFFFFFu;
            for (var i = 4; i < data.Length + 8; i++)
            {
                crc ^= buffer[i];
                for (var k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320u ^ (crc >> 1) : crc >> 1;
            }
            BigEndian(buffer, data.Length + 8, ~crc);
            png.Write(buffer, 0, buffer.Length);
        }

        static void BigEndian(byte[] buffer, int offset, uint value)
        {
            buffer[offset] = (byte)(value >> 24); buffer[offset + 1] = (byte)(value >> 16); buffer[offset + 2] = (byte)(value >> 8); buffer[offset + 3] = (byte)value;
        }
    }
}
