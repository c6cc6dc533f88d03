/*
 * Wraps an SvgCachedImage in a tappable ContentView. Two bindable properties feed the same image:
 * PathName builds an embedded-resource source by putting FieldServiceApp.Resources.Images. in
 * front of the name, while Source assigns any ImageSource as it is. Each change callback
 * overwrites _image.Source, so whichever of the two was set last decides the picture. Taps are
 * passed on as the OnButtonTapped event.
 */
using System;
using System.Reflection;
using FFImageLoading.Svg.Forms;
using Xamarin.Forms;

namespace FieldServiceApp.Controls
{
    /// <summary>
    /// A tappable image: the SVG <see cref="PathName"/> of the app's images, or any <see cref="Source"/>; a tap raises <see cref="OnButtonTapped"/>.
    /// </summary>
    public class SvgImage : ContentView
    {
        /// <summary>
        /// The name is appended to the prefix unchanged, so it must carry folder and extension:
        /// "Menu.servicecall.svg" becomes FieldServiceApp.Resources.Images.Menu.servicecall.svg.
        /// Setting null clears the image, and the resource is looked up in the assembly that holds
        /// SvgImage.
        /// </summary>
        public static readonly BindableProperty PathNameProperty = BindableProperty.Create(nameof(PathName), typeof(string), typeof(SvgImage), null, propertyChanged: (b, o, n) =>
            ((SvgImage)b)._image.Source = n == null ? null : SvgImageSource.FromResource("FieldServiceApp.Resources.Images." + n, typeof(SvgImage).GetTypeInfo().Assembly));
        /// <summary>
        /// Passes the value straight to the image; null clears it.
        /// </summary>
        public static readonly BindableProperty SourceProperty = BindableProperty.Create(nameof(Source), typeof(ImageSource), typeof(SvgImage), null, propertyChanged: (b, o, n) =>
            ((SvgImage)b)._image.Source = (ImageSource)n);
        public static readonly BindableProperty ColorProperty = BindableProperty.Create(nameof(Color), typeof(Color), typeof(SvgImage), Color.Default);
        public static readonly BindableProperty ButtonTappedCommandParameterProperty = BindableProperty.Create(nameof(ButtonTappedCommandParameter), typeof(object), typeof(SvgImage));

        private readonly SvgCachedImage _image = new SvgCachedImage();

        /// <summary>
        /// Raised on a tap.
        /// </summary>
        public event EventHandler OnButtonTapped;

        public SvgImage()
        {
            var tapGestureRecognizer = new TapGestureRecognizer();
            // Handlers get the SvgImage as sender and EventArgs.Empty; with no subscribers a tap
            // does nothing.
            tapGestureRecognizer.Tapped += (s, e) => OnButtonTapped?.Invoke(this, EventArgs.Empty);
            GestureRecognizers.Add(tapGestureRecognizer);
            Content = _image;
        }

        /// <summary>
        /// The file name of an SVG in FieldServiceApp.Resources.Images.
        /// </summary>
        public string PathName
        {
            get => (string)GetValue(PathNameProperty);
            set => SetValue(PathNameProperty, value);
        }

        public ImageSource Source
        {
            get => (ImageSource)GetValue(SourceProperty);
            set => SetValue(SourceProperty, value);
        }

        /// <summary>
        /// The tint of the image.
        /// </summary>
        public Color Color
        {
            get => (Color)GetValue(ColorProperty);
            set => SetValue(ColorProperty, value);
        }

        public object ButtonTappedCommandParameter
        {
            get => GetValue(ButtonTappedCommandParameterProperty);
            set => SetValue(ButtonTappedCommandParameterProperty, value);
        }
    }
}
