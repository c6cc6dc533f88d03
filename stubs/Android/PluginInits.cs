// Stand-in for the Android sides of the plug-ins: Popup.Init, Essentials Platform, CachedImageRenderer, ZXing Platform.Init, SignaturePad.Droid, ImageCircle renderer
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;

namespace Rg.Plugins.Popup
{
    public static class Popup
    {
        public static Context Context { get; private set; }

        public static void Init(Context context, Bundle bundle) => Context = context;
    }
}

namespace Xamarin.Essentials
{
    public static class Platform
    {
        public static Activity CurrentActivity { get; private set; }

        /// <summary>
        /// This stub only stores the given activity, unlike Essentials, which also registers
        /// lifecycle callbacks so CurrentActivity follows the foreground activity.
        /// </summary>
        public static void Init(Activity activity, Bundle bundle) => CurrentActivity = activity;

        /// <summary>Completes pending permission requests; the stand-in's requests are answered at once, so none is pending.</summary>
        public static void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults) { }
    }
}

namespace FFImageLoading.Forms.Platform
{
    public class CachedImageRenderer
    {
        public static bool FastRenderer { get; private set; }
        public static bool ImageViewHandlerRegistered { get; private set; }

        public static void Init(bool? enableFastRenderer) => FastRenderer = enableFastRenderer ?? false;

        public static void InitImageViewHandler() => ImageViewHandlerRegistered = true;
    }
}

namespace ZXing.Net.Mobile.Forms.Android
{
    public static class Platform
    {
        public static bool IsInitialized { get; private set; }

        public static void Init() => IsInitialized = true;
    }
}

namespace ImageCircle.Forms.Plugin.Droid
{
    public class CircleImageRenderer
    {
        /// <summary>Whether circle images keep the orientation they were drawn in.</summary>
        public static bool OrientationForced { get; private set; } = true;

        public static void ForceOrientation(bool force) => OrientationForced = force;
    }
}

namespace SignaturePad.Droid
{
    /// <summary>
    /// This stub only keeps colours, width and prompt as values, drawing nothing and recording no
    /// strokes, unlike SignaturePad, whose view captures the signature.
    /// </summary>
    public class SignaturePadView : global::Android.Views.View
    {
        public enum StretchStrategy { None, Inverse, Both }

        public SignaturePadView(Context context) : base(context) { }

        public global::Android.Graphics.Color BackgroundColor { get; set; }
        public global::Android.Graphics.Color StrokeColor { get; set; }
        public float StrokeWidth { get; set; }
        public string PromptText { get; set; }
        public StretchStrategy FitStrategy { get; set; }
    }
}
