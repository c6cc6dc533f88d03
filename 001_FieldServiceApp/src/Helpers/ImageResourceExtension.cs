using System;
using System.Reflection;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FieldServiceApp.Helpers
{
    /// <summary>
    /// XAML markup extension that loads an image (png, gif) embedded in the app assembly.
    /// </summary>
    [ContentProperty(nameof(Source))]
    public class ImageResourceExtension : IMarkupExtension
    {
        /// <summary>
        /// The manifest resource name, e.g. FieldServiceApp.Resources.Images.Logon.logo.png.
        /// </summary>
        public string Source { get; set; }

        public object ProvideValue(IServiceProvider serviceProvider = null)
        {
            // The name is looked up in the assembly holding this class and must be the full
            // manifest name. A null Source gives null.
            return Source == null ? null : ImageSource.FromResource(Source, typeof(ImageResourceExtension).GetTypeInfo().Assembly);
        }
    }
}
