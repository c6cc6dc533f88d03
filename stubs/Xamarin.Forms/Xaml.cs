// Stand-in for Xamarin.Forms: XAML-facing interfaces and attributes (Xamarin.Forms.Xaml)
using System;

namespace Xamarin.Forms.Xaml;

public interface IMarkupExtension { object ProvideValue(IServiceProvider serviceProvider); }
public interface IMarkupExtension<out T> : IMarkupExtension { new T ProvideValue(IServiceProvider serviceProvider); }
public interface IProvideValueTarget { object TargetObject { get; } object TargetProperty { get; } }
public interface IRootObjectProvider { object RootObject { get; } }

[Flags] public enum XamlCompilationOptions { Skip = 1 << 0, Compile = 1 << 1 }

[AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Module | AttributeTargets.Class, Inherited = false)]
public sealed class XamlCompilationAttribute : Attribute
{
    public XamlCompilationAttribute(XamlCompilationOptions xamlCompilationOptions) { XamlCompilationOptions = xamlCompilationOptions; }
    public XamlCompilationOptions XamlCompilationOptions { get; set; }
}

public class XamlParseException : Exception
{
    public XamlParseException(string message) : base(message) { }
    public XamlParseException(string message, Exception innerException) : base(message, innerException) { }
    public XamlParseException(string message, System.Xml.IXmlLineInfo xmlInfo, Exception innerException = null)
        : base(xmlInfo != null && xmlInfo.HasLineInfo() ? $"Position {xmlInfo.LineNumber}:{xmlInfo.LinePosition}. {message}" : message, innerException) { XmlInfo = xmlInfo; }
    public System.Xml.IXmlLineInfo XmlInfo { get; }
}
