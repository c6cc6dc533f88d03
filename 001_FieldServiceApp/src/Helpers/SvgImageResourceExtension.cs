using System;
using System.Reflection;
using FFImageLoading.Svg.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FieldServiceApp.Helpers
{
    /// <summary>
    /// XAML markup extension that loads an SVG image embedded in the app assembly.
    /// </summary>
    [ContentProperty(nameof(Source))]
    public class SvgImageResourceExtension : IMarkupExtension
    {
        /// <summary>
        /// The manifest resource name, e.g. FieldServiceApp.Resources.Images.General.close.svg.
        /// </summary>
        public string Source { get; set; }

        public object ProvideValue(IServiceProvider serviceProvider = null)
        {
            // The resource is looked up in the assembly that holds this class, so the SVG must be
            // embedded there. A null Source gives no image.
            return Source == null ? null : SvgImageSource.FromResource(Source, typeof(SvgImageResourceExtension).GetTypeInfo().Assembly);
        }
    }
}
