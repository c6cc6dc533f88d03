// Stand-in for FFImageLoading.Forms: CachedImage, an Image-like view whose Source also takes "resource://<manifest name>" URIs
using System;
using System.Linq;
using System.Reflection;
using Xamarin.Forms;

namespace FFImageLoading.Forms
{
    public class CachedImage : View
    {
        public static readonly BindableProperty SourceProperty = BindableProperty.Create(nameof(Source), typeof(ImageSource), typeof(CachedImage), null,
            coerceValue: (bindable, value) => ((CachedImage)bindable).CoerceImageSource(value));

        public static readonly BindableProperty AspectProperty = BindableProperty.Create(nameof(Aspect), typeof(Aspect), typeof(CachedImage), Aspect.AspectFit);

        public ImageSource Source
        {
            get => (ImageSource)GetValue(SourceProperty);
            set => SetValue(SourceProperty, value);
        }

        public Aspect Aspect
        {
            get => (Aspect)GetValue(AspectProperty);
            set => SetValue(AspectProperty, value);
        }

        /// <summary>Turns a "resource://" URI (from XAML text) into the embedded resource's image source, as FFImageLoading does.</summary>
        protected virtual ImageSource CoerceImageSource(object newValue)
        {
            var resource = ResourceName(newValue);
            return resource == null ? newValue as ImageSource : ImageSource.FromResource(resource, FindResourceAssembly(resource, null));
        }

        /// <summary>The manifest resource name of a "resource://" string, Uri, UriImageSource or FileImageSource; null for anything else.</summary>
        protected static string ResourceName(object value)
        {
            var text = value switch
            {
                string s => s,
                Uri u => u.OriginalString,
                UriImageSource u => u.Uri?.OriginalString,
                FileImageSource f => f.File,
                _ => null
            };
            return text != null && text.StartsWith("resource://", StringComparison.OrdinalIgnoreCase) ? text.Substring("resource://".Length) : null;
        }

        /// <summary>The given assembly if it holds the resource, else the first loaded assembly that does.</summary>
        internal static Assembly FindResourceAssembly(string resource, Assembly preferred) =>
            preferred != null && preferred.GetManifestResourceNames().Contains(resource)
                ? preferred
                : AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic).FirstOrDefault(a => a.GetManifestResourceNames().Contains(resource)) ?? preferred;
    }
}
