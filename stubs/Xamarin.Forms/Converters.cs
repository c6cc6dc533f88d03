// Stand-in for Xamarin.Forms: type converters and the ContentProperty, ExportRenderer and Dependency attributes
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace Xamarin.Forms;

[AttributeUsage(AttributeTargets.All, AllowMultiple = false)]
public sealed class TypeConverterAttribute : Attribute
{
    public TypeConverterAttribute() { ConverterTypeName = ""; }
    public TypeConverterAttribute(string typeName) { ConverterTypeName = typeName; }
    public TypeConverterAttribute(Type type) { ConverterTypeName = type.AssemblyQualifiedName; }
    public string ConverterTypeName { get; }
}

public abstract class TypeConverter
{
    public virtual bool CanConvertFrom(Type sourceType) => sourceType == typeof(string);
    public virtual object ConvertFrom(object o) => null;
    public virtual object ConvertFrom(CultureInfo culture, object o) => ConvertFrom(o);
    public virtual object ConvertFromInvariantString(string value) => ConvertFrom(CultureInfo.InvariantCulture, value);
    public virtual string ConvertToInvariantString(object value) => throw new NotSupportedException();
    internal static double D(string s) => double.Parse(s.Trim(), NumberStyles.Number, CultureInfo.InvariantCulture);
    internal static double[] Parts(string s) => s.Split(new[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(D).ToArray();
    internal static Exception Fail(string value, Type t) => new InvalidOperationException($"Cannot convert \"{value}\" into {t}");
}

public class ColorTypeConverter : TypeConverter
{
    public override object ConvertFromInvariantString(string value)
    {
        value = value?.Trim();
        if (string.IsNullOrEmpty(value)) throw Fail(value, typeof(Color));
        // Only "#" hex strings and the static Color fields by name are read here, and "Default";
        // the Xamarin.Forms converter also takes forms such as "rgb(...)" and "hsl(...)", which
        // throw here.
        if (value.StartsWith("#")) return Color.FromHex(value);
        var name = value.StartsWith("Color.") ? value.Substring(6) : value;
        if (name.Equals("Default", StringComparison.OrdinalIgnoreCase)) return Color.Default;
        var f = typeof(Color).GetField(name, BindingFlags.Public | BindingFlags.Static | BindingFlags.IgnoreCase);
        if (f != null) return f.GetValue(null);
        throw Fail(value, typeof(Color));
    }
}

public class ThicknessTypeConverter : TypeConverter
{
    public override object ConvertFromInvariantString(string value)
    {
        var p = Parts(value ?? "");
        switch (p.Length)
        {
            case 1: return new Thickness(p[0]);
            case 2: return new Thickness(p[0], p[1]);
            case 4: return new Thickness(p[0], p[1], p[2], p[3]);
        }
        throw Fail(value, typeof(Thickness));
    }
}

public class LayoutOptionsConverter : TypeConverter
{
    public override object ConvertFromInvariantString(string value)
    {
        var name = value?.Trim() ?? "";
        if (name.StartsWith("LayoutOptions.")) name = name.Substring(14);
        var f = typeof(LayoutOptions).GetField(name, BindingFlags.Public | BindingFlags.Static);
        if (f != null) return f.GetValue(null);
        throw Fail(value, typeof(LayoutOptions));
    }
}

public class GridLengthTypeConverter : TypeConverter
{
    public override object ConvertFromInvariantString(string value)
    {
        var v = value?.Trim() ?? "";
        if (v.Equals("auto", StringComparison.OrdinalIgnoreCase)) return GridLength.Auto;
        if (v == "*") return GridLength.Star;
        if (v.EndsWith("*")) return new GridLength(D(v.TrimEnd('*')), GridUnitType.Star);
        return new GridLength(D(v));
    }
}





public class RectangleTypeConverter : TypeConverter
{
    public override object ConvertFromInvariantString(string value)
    {
        var p = Parts(value ?? "");
        if (p.Length == 4) return new Rectangle(p[0], p[1], p[2], p[3]);
        throw Fail(value, typeof(Rectangle));
    }
}

/// <summary>AbsoluteLayout.LayoutBounds: "x, y[, width, height]", width/height may be "AutoSize".</summary>
public class BoundsTypeConverter : TypeConverter
{
    public override object ConvertFromInvariantString(string value)
    {
        var p = (value ?? "").Split(',').Select(s => s.Trim().Equals("AutoSize", StringComparison.OrdinalIgnoreCase) ? AbsoluteLayout.AutoSize : D(s)).ToArray();
        if (p.Length == 2) return new Rectangle(p[0], p[1], AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize);
        if (p.Length == 4) return new Rectangle(p[0], p[1], p[2], p[3]);
        throw Fail(value, typeof(Rectangle));
    }
}

public class FontSizeConverter : TypeConverter
{
    public override object ConvertFromInvariantString(string value)
    {
        var v = value?.Trim() ?? "";
        if (double.TryParse(v, NumberStyles.Number, CultureInfo.InvariantCulture, out var d)) return d;
        if (v.StartsWith("NamedSize.")) v = v.Substring(10);
        // Named sizes are always measured for Label here, whatever element the size is set on;
        // Xamarin.Forms can measure for the target element's own type when the XAML loader passes
        // it.
        if (Enum.TryParse(v, true, out NamedSize ns)) return Device.GetNamedSize(ns, typeof(Label));
        throw Fail(value, typeof(double));
    }
}

public class FontAttributesConverter : TypeConverter
{
    public override object ConvertFromInvariantString(string value)
    {
        var r = FontAttributes.None;
        foreach (var p in (value ?? "").Split(new[] { ',', ' ', '|' }, StringSplitOptions.RemoveEmptyEntries))
            r |= Enum.TryParse(p.Trim(), true, out FontAttributes a) ? a : throw Fail(value, typeof(FontAttributes));
        return r;
    }
}

public class TextDecorationConverter : TypeConverter
{
    public override object ConvertFromInvariantString(string value)
    {
        var r = TextDecorations.None;
        foreach (var p in (value ?? "").Split(new[] { ',', ' ', '|' }, StringSplitOptions.RemoveEmptyEntries))
            r |= p.Trim().Equals("strike", StringComparison.OrdinalIgnoreCase) ? TextDecorations.Strikethrough
                : Enum.TryParse(p.Trim(), true, out TextDecorations a) ? a : throw Fail(value, typeof(TextDecorations));
        return r;
    }
}

/// <summary>Font: "[family,] [attributes,] size or NamedSize", e.g. "Bold, 14", "Large".</summary>
public class FontTypeConverter : TypeConverter
{
    public override object ConvertFromInvariantString(string value)
    {
        string family = null; var attr = FontAttributes.None; double size = 0; var named = NamedSize.Default;
        foreach (var raw in (value ?? "").Split(','))
        {
            var p = raw.Trim();
            if (p.Length == 0) continue;
            if (double.TryParse(p, NumberStyles.Number, CultureInfo.InvariantCulture, out var d)) size = d;
            else if (Enum.TryParse(p, true, out NamedSize ns) && !int.TryParse(p, out _)) named = ns;
            else if (p.Split(' ').All(w => Enum.TryParse(w, true, out FontAttributes _))) attr |= (FontAttributes)new FontAttributesConverter().ConvertFromInvariantString(p);
            else family = p;
        }
        var f = size > 0 ? (family == null ? Font.SystemFontOfSize(size) : Font.OfSize(family, size)) : (family == null ? Font.SystemFontOfSize(named) : Font.OfSize(family, named));
        return f.WithAttributes(attr);
    }
}

public sealed class ImageSourceConverter : TypeConverter
{
    public override object ConvertFromInvariantString(string value)
    {
        if (value == null) throw Fail(value, typeof(ImageSource));
        return Uri.TryCreate(value, UriKind.Absolute, out var uri) && uri.Scheme != "file" ? ImageSource.FromUri(uri) : ImageSource.FromFile(value);
    }
}



[AttributeUsage(AttributeTargets.Class, Inherited = true)]
public sealed class ContentPropertyAttribute : Attribute
{
    public ContentPropertyAttribute(string name) { Name = name; }
    public string Name { get; }
}

public abstract class HandlerAttribute : Attribute
{
    protected HandlerAttribute(Type handler, Type target) { TargetType = target; HandlerType = handler; }
    public Type HandlerType { get; }
    public Type TargetType { get; }
}

[AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
public sealed class ExportRendererAttribute : HandlerAttribute
{
    public ExportRendererAttribute(Type handler, Type target) : base(handler, target) { }
    /// <summary>
    /// supportedVisuals is dropped here, unlike Xamarin.Forms, which keeps it on the attribute as
    /// SupportedVisuals.
    /// </summary>
    public ExportRendererAttribute(Type handler, Type target, Type[] supportedVisuals) : base(handler, target) { }
}


[AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
public class DependencyAttribute : Attribute
{
    public DependencyAttribute(Type implementorType) { Implementor = implementorType; }
    public Type Implementor { get; }
}
