// Stand-in for Xamarin.Forms: value types (Color, Thickness, LayoutOptions, GridLength, Rectangle, Point, Size, Font) and enums
using System;
using System.Globalization;

namespace Xamarin.Forms;

/// <summary>
/// Value types, preset values and enums that imitate the Xamarin.Forms primitives for colors,
/// margins, layout options, grid lengths, geometry and fonts. Most of them mirror the library's
/// constructors and named values. Color keeps only its four clamped channels, plus a flag that
/// tells the default value apart from black.
/// </summary>
[TypeConverter(typeof(ColorTypeConverter))]
public readonly record struct Color
{
    public double R { get; }
    public double G { get; }
    public double B { get; }
    public double A { get; }
    readonly bool _isSet;
    public Color(double r, double g, double b, double a) { R = Clamp(r); G = Clamp(g); B = Clamp(b); A = Clamp(a); _isSet = true; }
    public Color(double r, double g, double b) : this(r, g, b, 1) { }
    public Color(double value) : this(value, value, value, 1) { }
    static double Clamp(double v) => v < 0 ? 0 : v > 1 ? 1 : v;
    /// <summary>
    /// Default here is the zeroed struct, so its R, G, B and A all read 0. In Xamarin.Forms,
    /// Color.Default reports -1 for each channel.
    /// </summary>
    public static Color Default => default;
    public bool IsDefault => !_isSet;
    public static Color FromRgb(double r, double g, double b) => new Color(r, g, b);
    public static Color FromRgb(int r, int g, int b) => new Color(r / 255.0, g / 255.0, b / 255.0);
    public static Color FromRgba(double r, double g, double b, double a) => new Color(r, g, b, a);
    public static Color FromRgba(int r, int g, int b, int a) => new Color(r / 255.0, g / 255.0, b / 255.0, a / 255.0);
    public static Color FromUint(uint argb) => FromRgba((int)((argb >> 16) & 0xff), (int)((argb >> 8) & 0xff), (int)(argb & 0xff), (int)(argb >> 24));
    static Color U(uint argb) => FromUint(argb);
    /// <summary>#rgb, #argb, #rrggbb, #aarrggbb (with or without '#'); Default when malformed.</summary>
    public static Color FromHex(string hex)
    {
        if (hex == null) return Default;
        hex = hex.Trim().TrimStart('#');
        if (!uint.TryParse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out _)) return Default;
        if (hex.Length == 3 || hex.Length == 4)
        {
            var sb = new System.Text.StringBuilder();
            foreach (var c in hex) sb.Append(c).Append(c);
            hex = sb.ToString();
        }
        if (hex.Length == 6) hex = "FF" + hex;
        if (hex.Length != 8) return Default;
        return FromUint(uint.Parse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture));
    }
    public string ToHex() => $"#{B2(A):X2}{B2(R):X2}{B2(G):X2}{B2(B):X2}";
    static int B2(double v) => (int)Math.Round(v * 255);
    /// <summary>
    /// Gives the #AARRGGBB hex string, or a fixed marker for Default. Xamarin.Forms instead prints
    /// the A, R, G and B values along with hue, saturation and luminosity.
    /// </summary>
    public override string ToString() => IsDefault ? "[Color: Default]" : ToHex();
    public static readonly Color Transparent = FromRgba(255, 255, 255, 0);
    public static readonly Color AliceBlue = U(0xFFF0F8FF), AntiqueWhite = U(0xFFFAEBD7), Aqua = U(0xFF00FFFF), Aquamarine = U(0xFF7FFFD4), Azure = U(0xFFF0FFFF);
    public static readonly Color Beige = U(0xFFF5F5DC), Bisque = U(0xFFFFE4C4), Black = U(0xFF000000), BlanchedAlmond = U(0xFFFFEBCD), Blue = U(0xFF0000FF);
    public static readonly Color BlueViolet = U(0xFF8A2BE2), Brown = U(0xFFA52A2A), BurlyWood = U(0xFFDEB887), CadetBlue = U(0xFF5F9EA0), Chartreuse = U(0xFF7FFF00);
    public static readonly Color Chocolate = U(0xFFD2691E), Coral = U(0xFFFF7F50), CornflowerBlue = U(0xFF6495ED), Cornsilk = U(0xFFFFF8DC), Crimson = U(0xFFDC143C);
    public static readonly Color Cyan = U(0xFF00FFFF), DarkBlue = U(0xFF00008B), DarkCyan = U(0xFF008B8B), DarkGoldenrod = U(0xFFB8860B), DarkGray = U(0xFFA9A9A9);
    public static readonly Color DarkGreen = U(0xFF006400), DarkKhaki = U(0xFFBDB76B), DarkMagenta = U(0xFF8B008B), DarkOliveGreen = U(0xFF556B2F), DarkOrange = U(0xFFFF8C00);
    public static readonly Color DarkOrchid = U(0xFF9932CC), DarkRed = U(0xFF8B0000), DarkSalmon = U(0xFFE9967A), DarkSeaGreen = U(0xFF8FBC8F), DarkSlateBlue = U(0xFF483D8B);
    public static readonly Color DarkSlateGray = U(0xFF2F4F4F), DarkTurquoise = U(0xFF00CED1), DarkViolet = U(0xFF9400D3), DeepPink = U(0xFFFF1493), DeepSkyBlue = U(0xFF00BFFF);
    public static readonly Color DimGray = U(0xFF696969), DodgerBlue = U(0xFF1E90FF), Firebrick = U(0xFFB22222), FloralWhite = U(0xFFFFFAF0), ForestGreen = U(0xFF228B22);
    public static readonly Color Fuchsia = U(0xFFFF00FF), Gainsboro = U(0xFFDCDCDC), GhostWhite = U(0xFFF8F8FF), Gold = U(0xFFFFD700), Goldenrod = U(0xFFDAA520);
    public static readonly Color Gray = U(0xFF808080), Green = U(0xFF008000), GreenYellow = U(0xFFADFF2F), Honeydew = U(0xFFF0FFF0), HotPink = U(0xFFFF69B4);
    public static readonly Color IndianRed = U(0xFFCD5C5C), Indigo = U(0xFF4B0082), Ivory = U(0xFFFFFFF0), Khaki = U(0xFFF0E68C), Lavender = U(0xFFE6E6FA);
    public static readonly Color LavenderBlush = U(0xFFFFF0F5), LawnGreen = U(0xFF7CFC00), LemonChiffon = U(0xFFFFFACD), LightBlue = U(0xFFADD8E6), LightCoral = U(0xFFF08080);
    public static readonly Color LightCyan = U(0xFFE0FFFF), LightGoldenrodYellow = U(0xFFFAFAD2), LightGray = U(0xFFD3D3D3), LightGreen = U(0xFF90EE90), LightPink = U(0xFFFFB6C1);
    public static readonly Color LightSalmon = U(0xFFFFA07A), LightSeaGreen = U(0xFF20B2AA), LightSkyBlue = U(0xFF87CEFA), LightSlateGray = U(0xFF778899), LightSteelBlue = U(0xFFB0C4DE);
    public static readonly Color LightYellow = U(0xFFFFFFE0), Lime = U(0xFF00FF00), LimeGreen = U(0xFF32CD32), Linen = U(0xFFFAF0E6), Magenta = U(0xFFFF00FF);
    public static readonly Color Maroon = U(0xFF800000), MediumAquamarine = U(0xFF66CDAA), MediumBlue = U(0xFF0000CD), MediumOrchid = U(0xFFBA55D3), MediumPurple = U(0xFF9370DB);
    public static readonly Color MediumSeaGreen = U(0xFF3CB371), MediumSlateBlue = U(0xFF7B68EE), MediumSpringGreen = U(0xFF00FA9A), MediumTurquoise = U(0xFF48D1CC), MediumVioletRed = U(0xFFC71585);
    public static readonly Color MidnightBlue = U(0xFF191970), MintCream = U(0xFFF5FFFA), MistyRose = U(0xFFFFE4E1), Moccasin = U(0xFFFFE4B5), NavajoWhite = U(0xFFFFDEAD);
    public static readonly Color Navy = U(0xFF000080), OldLace = U(0xFFFDF5E6), Olive = U(0xFF808000), OliveDrab = U(0xFF6B8E23), Orange = U(0xFFFFA500);
    public static readonly Color OrangeRed = U(0xFFFF4500), Orchid = U(0xFFDA70D6), PaleGoldenrod = U(0xFFEEE8AA), PaleGreen = U(0xFF98FB98), PaleTurquoise = U(0xFFAFEEEE);
    public static readonly Color PaleVioletRed = U(0xFFDB7093), PapayaWhip = U(0xFFFFEFD5), PeachPuff = U(0xFFFFDAB9), Peru = U(0xFFCD853F), Pink = U(0xFFFFC0CB);
    public static readonly Color Plum = U(0xFFDDA0DD), PowderBlue = U(0xFFB0E0E6), Purple = U(0xFF800080), Red = U(0xFFFF0000), RosyBrown = U(0xFFBC8F8F);
    public static readonly Color RoyalBlue = U(0xFF4169E1), SaddleBrown = U(0xFF8B4513), Salmon = U(0xFFFA8072), SandyBrown = U(0xFFF4A460), SeaGreen = U(0xFF2E8B57);
    public static readonly Color SeaShell = U(0xFFFFF5EE), Sienna = U(0xFFA0522D), Silver = U(0xFFC0C0C0), SkyBlue = U(0xFF87CEEB), SlateBlue = U(0xFF6A5ACD);
    public static readonly Color SlateGray = U(0xFF708090), Snow = U(0xFFFFFAFA), SpringGreen = U(0xFF00FF7F), SteelBlue = U(0xFF4682B4), Tan = U(0xFFD2B48C);
    public static readonly Color Teal = U(0xFF008080), Thistle = U(0xFFD8BFD8), Tomato = U(0xFFFF6347), Turquoise = U(0xFF40E0D0), Violet = U(0xFFEE82EE);
    public static readonly Color Wheat = U(0xFFF5DEB3), White = U(0xFFFFFFFF), WhiteSmoke = U(0xFFF5F5F5), Yellow = U(0xFFFFFF00), YellowGreen = U(0xFF9ACD32);
}

/// <summary>
/// Unlike the Xamarin.Forms Thickness, this stub has no HorizontalThickness, VerticalThickness or
/// IsDefault members.
/// </summary>
[TypeConverter(typeof(ThicknessTypeConverter))]
public record struct Thickness(double Left, double Top, double Right, double Bottom)
{
    public Thickness(double uniformSize) : this(uniformSize, uniformSize, uniformSize, uniformSize) { }
    public Thickness(double horizontalSize, double verticalSize) : this(horizontalSize, verticalSize, horizontalSize, verticalSize) { }
    public static implicit operator Thickness(double uniformSize) => new Thickness(uniformSize);
}

public enum LayoutAlignment { Start, Center, End, Fill }

[TypeConverter(typeof(LayoutOptionsConverter))]
public record struct LayoutOptions(LayoutAlignment Alignment, bool Expands)
{
    public static readonly LayoutOptions Start = new LayoutOptions(LayoutAlignment.Start, false);
    public static readonly LayoutOptions Center = new LayoutOptions(LayoutAlignment.Center, false);
    public static readonly LayoutOptions End = new LayoutOptions(LayoutAlignment.End, false);
    public static readonly LayoutOptions Fill = new LayoutOptions(LayoutAlignment.Fill, false);
    public static readonly LayoutOptions StartAndExpand = new LayoutOptions(LayoutAlignment.Start, true);
    public static readonly LayoutOptions CenterAndExpand = new LayoutOptions(LayoutAlignment.Center, true);
    public static readonly LayoutOptions EndAndExpand = new LayoutOptions(LayoutAlignment.End, true);
    public static readonly LayoutOptions FillAndExpand = new LayoutOptions(LayoutAlignment.Fill, true);
    public override string ToString() => Alignment + (Expands ? "AndExpand" : "");
}

public enum GridUnitType { Absolute, Star, Auto }

/// <summary>
/// Unlike the Xamarin.Forms GridLength, this stub has no IsAbsolute, IsAuto or IsStar properties,
/// so callers must compare GridUnitType themselves.
/// </summary>
[TypeConverter(typeof(GridLengthTypeConverter))]
public readonly record struct GridLength
{
    public static GridLength Auto => new GridLength(1, GridUnitType.Auto);
    public static GridLength Star => new GridLength(1, GridUnitType.Star);
    public GridLength(double value) : this(value, GridUnitType.Absolute) { }
    public GridLength(double value, GridUnitType type)
    {
        if (value < 0 || double.IsNaN(value)) throw new ArgumentException("value is less than 0 or is not a number", nameof(value));
        Value = value; GridUnitType = type;
    }
    public double Value { get; }
    public GridUnitType GridUnitType { get; }
    public static implicit operator GridLength(double absoluteValue) => new GridLength(absoluteValue);
}

public record struct Point(double X, double Y);
public record struct Size(double Width, double Height);
[TypeConverter(typeof(RectangleTypeConverter))]
public record struct Rectangle(double X, double Y, double Width, double Height);

[TypeConverter(typeof(FontTypeConverter))]
public readonly record struct Font(string FontFamily, double FontSize, NamedSize NamedSize, FontAttributes FontAttributes)
{
    public static Font SystemFontOfSize(double size, FontAttributes attributes = FontAttributes.None) => new Font(null, size, NamedSize.Default, attributes);
    public static Font SystemFontOfSize(NamedSize size, FontAttributes attributes = FontAttributes.None) => new Font(null, 0, size, attributes);
    public static Font OfSize(string name, double size) => new Font(name, size, NamedSize.Default, FontAttributes.None);
    public static Font OfSize(string name, NamedSize size) => new Font(name, 0, size, FontAttributes.None);
    public Font WithAttributes(FontAttributes fontAttributes) => this with { FontAttributes = fontAttributes };
    public bool IsDefault => this == default;
}

[Flags] public enum FontAttributes { None = 0, Bold = 1 << 0, Italic = 1 << 1 }
[Flags] public enum TextDecorations { None = 0, Underline = 1 << 0, Strikethrough = 1 << 1 }
public enum NamedSize { Default = 0, Micro = 1, Small = 2, Medium = 3, Large = 4, Body, Header, Title, Subtitle, Caption }
public enum TextAlignment { Start, Center, End }
public enum LineBreakMode { NoWrap, WordWrap, CharacterWrap, HeadTruncation, TailTruncation, MiddleTruncation }
public enum StackOrientation { Vertical, Horizontal }
public enum ScrollOrientation { Vertical, Horizontal, Both, Neither }
public enum ScrollBarVisibility { Default, Always, Never }
public enum Aspect { AspectFit, AspectFill, Fill }
public enum TargetIdiom { Unsupported, Phone, Tablet, Desktop, TV, Watch }
public enum EditorAutoSizeOption { Disabled = 0, TextChanges = 1 }
public enum ClearButtonVisibility { Never, WhileEditing }
public enum SeparatorVisibility { Default = 0, None = 1 }
public enum ListViewCachingStrategy { RetainElement = 0, RecycleElement = 1 << 0, RecycleElementAndDataTemplate = RecycleElement | 1 << 1 }
public enum MasterBehavior { Default = 0, Popover = 1, Split = 2, SplitOnLandscape = 3, SplitOnPortrait = 4 }
[Flags] public enum SwipeDirection { Right = 1, Left = 2, Up = 4, Down = 8 }
[Flags] public enum AbsoluteLayoutFlags { None = 0, XProportional = 1 << 0, YProportional = 1 << 1, WidthProportional = 1 << 2, HeightProportional = 1 << 3, PositionProportional = 1 | 1 << 1, SizeProportional = 1 << 2 | 1 << 3, All = ~0 }
public enum DependencyFetchTarget { GlobalInstance, NewInstance }

/// <summary>
/// Only three presets exist here. Xamarin.Forms also offers Chat, Email, Plain, Telephone and Url,
/// and a Create method for custom keyboard flags.
/// </summary>
public class Keyboard
{
    readonly string _name;
    Keyboard(string name) { _name = name; }
    public static Keyboard Default { get; } = new Keyboard("Default");
    public static Keyboard Numeric { get; } = new Keyboard("Numeric");
    public static Keyboard Text { get; } = new Keyboard("Text");
    public override string ToString() => _name;
}
