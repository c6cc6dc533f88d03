// Stand-in for FFImageLoading.Svg.Forms: SvgImageSource (an SVG held as the embedded resource's image source) and SvgCachedImage
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using FFImageLoading.Forms;
using Xamarin.Forms;

namespace FFImageLoading.Svg.Forms
{
    public class SvgImageSource : ImageSource
    {
        public SvgImageSource(ImageSource imageSource, int vectorWidth, int vectorHeight, bool useDipUnits, Dictionary<string, string> replaceStringMap = null)
        {
            ImageSource = imageSource;
            VectorWidth = vectorWidth;
            VectorHeight = vectorHeight;
            UseDipUnits = useDipUnits;
            ReplaceStringMap = replaceStringMap;
        }

        public ImageSource ImageSource { get; }
        public int VectorWidth { get; }
        public int VectorHeight { get; }
        public bool UseDipUnits { get; }
        public Dictionary<string, string> ReplaceStringMap { get; }

        /// <summary>The SVG embedded in resolvingAssembly (default: the caller's), or in any loaded assembly holding that manifest name.</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static SvgImageSource FromResource(string resource, Assembly resolvingAssembly = null, int vectorWidth = 0, int vectorHeight = 0, bool useDipUnits = true, Dictionary<string, string> replaceStringMap = null) =>
            new SvgImageSource(ImageSource.FromResource(resource, CachedImage.FindResourceAssembly(resource, resolvingAssembly ?? Assembly.GetCallingAssembly())),
                vectorWidth, vectorHeight, useDipUnits, replaceStringMap) { Resource = resource };

        /// <summary>The manifest name the SVG was read from.</summary>
        public string Resource { get; private set; }

        public override string ToString() => Resource == null ? base.ToString() : "svg:" + Resource;
    }

    public class SvgCachedImage : CachedImage
    {
        /// <summary>"resource://...svg" becomes an SvgImageSource; other sources are treated as CachedImage does.</summary>
        protected override ImageSource CoerceImageSource(object newValue)
        {
            var resource = ResourceName(newValue);
            return resource != null && resource.EndsWith(".svg", System.StringComparison.OrdinalIgnoreCase)
                ? SvgImageSource.FromResource(resource)
                : base.CoerceImageSource(newValue);
        }
    }
}
