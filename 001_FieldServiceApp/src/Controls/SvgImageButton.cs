/*
 * Builds a button from two nested Frames. The outer _borderView is painted in BorderColor and
 * padded by BorderWidth, so the inner _mainView, painted in BackGroundColor, leaves a ring of the
 * outer colour showing as the border. Inside sits a StackLayout with an SVG image and a label. All
 * eleven bindable properties are made through the local Create helper, which registers Update as
 * their change callback, and Update reapplies every property each time, so the look never depends
 * on which one changed.
 */
using System;
using System.Reflection;
using FFImageLoading.Svg.Forms;
using Xamarin.Forms;

namespace FieldServiceApp.Controls
{
    /// <summary>
    /// A rounded button with an SVG image (embedded resource) and a text; a tap raises <see cref="OnButtonTapped"/>.
    /// </summary>
    public class SvgImageButton : ContentView
    {
        public static readonly BindableProperty BackGroundColorProperty = Create(nameof(BackGroundColor), Color.Transparent);
        public static readonly BindableProperty BorderColorProperty = Create(nameof(BorderColor), Color.Transparent);
        /// <summary>
        /// The 0f literal makes the property type float, which the BorderRadius getter casts to; a
        /// plain 0 would make it int and that cast would fail on unboxing.
        /// </summary>
        public static readonly BindableProperty BorderRadiusProperty = Create(nameof(BorderRadius), 0f);
        /// <summary>
        /// 0.0 makes the type double, which the Thickness built in Update takes.
        /// </summary>
        public static readonly BindableProperty BorderWidthProperty = Create(nameof(BorderWidth), 0.0);
        public static readonly BindableProperty FontAttributesProperty = Create(nameof(FontAttributes), FontAttributes.None);
        public static readonly BindableProperty FontSizeProperty = Create(nameof(FontSize), 14.0);
        public static readonly BindableProperty ImageSizeProperty = Create(nameof(ImageSize), 30.0);
        /// <summary>
        /// The type argument is spelled out because a null default gives Create nothing to infer T
        /// from.
        /// </summary>
        public static readonly BindableProperty ImageSourceProperty = Create<string>(nameof(ImageSource), null);
        public static readonly BindableProperty OrientationProperty = Create(nameof(Orientation), StackOrientation.Horizontal);
        public static readonly BindableProperty TextProperty = Create<string>(nameof(Text), null);
        public static readonly BindableProperty TextColorProperty = Create(nameof(TextColor), Color.Black);

        private readonly Frame _borderView = new Frame { Padding = 0, HasShadow = false };
        private readonly Frame _mainView = new Frame { Padding = 0, HasShadow = false };
        private readonly StackLayout _controlLayout = new StackLayout { HorizontalOptions = LayoutOptions.CenterAndExpand, VerticalOptions = LayoutOptions.CenterAndExpand };
        private readonly SvgCachedImage _image = new SvgCachedImage { VerticalOptions = LayoutOptions.Center };
        private readonly Label _text = new Label { VerticalOptions = LayoutOptions.Center };

        public event EventHandler OnButtonTapped;

        public SvgImageButton()
        {
            var tapGestureRecognizer = new TapGestureRecognizer();
            tapGestureRecognizer.Tapped += (s, e) => OnButtonTapped?.Invoke(this, EventArgs.Empty);
            GestureRecognizers.Add(tapGestureRecognizer);

            _controlLayout.Children.Add(_image);
            _controlLayout.Children.Add(_text);
            _mainView.Content = _controlLayout;
            _borderView.Content = _mainView;
            Content = _borderView;
            // Change callbacks do not run for defaults, so this call paints the default colours,
            // sizes and orientation once.
            Update(this, null, null);
        }

        #region Properties
        public Color BackGroundColor { get => (Color)GetValue(BackGroundColorProperty); set => SetValue(BackGroundColorProperty, value); }
        public Color BorderColor { get => (Color)GetValue(BorderColorProperty); set => SetValue(BorderColorProperty, value); }
        public float BorderRadius { get => (float)GetValue(BorderRadiusProperty); set => SetValue(BorderRadiusProperty, value); }
        public double BorderWidth { get => (double)GetValue(BorderWidthProperty); set => SetValue(BorderWidthProperty, value); }
        public FontAttributes FontAttributes { get => (FontAttributes)GetValue(FontAttributesProperty); set => SetValue(FontAttributesProperty, value); }
        public double FontSize { get => (double)GetValue(FontSizeProperty); set => SetValue(FontSizeProperty, value); }
        public double ImageSize { get => (double)GetValue(ImageSizeProperty); set => SetValue(ImageSizeProperty, value); }

        /// <summary>
        /// The manifest resource name of the SVG image in the app assembly.
        /// </summary>
        public string ImageSource { get => (string)GetValue(ImageSourceProperty); set => SetValue(ImageSourceProperty, value); }
        public StackOrientation Orientation { get => (StackOrientation)GetValue(OrientationProperty); set => SetValue(OrientationProperty, value); }
        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
        public Color TextColor { get => (Color)GetValue(TextColorProperty); set => SetValue(TextColorProperty, value); }
        #endregion

        /// <summary>
        /// T is inferred from the default value, so the type of the literal passed in decides the
        /// property type.
        /// </summary>
        private static BindableProperty Create<T>(string name, T defaultValue) =>
            BindableProperty.Create(name, typeof(T), typeof(SvgImageButton), defaultValue, propertyChanged: Update);

        /// <summary>
        /// Example: BorderWidth 2, BorderColor red and BackGroundColor white give the outer frame a
        /// padding of 2 on each side, so a 2-unit red ring shows around the white inner frame.
        /// </summary>
        private static void Update(BindableObject bindable, object oldValue, object newValue)
        {
            var button = (SvgImageButton)bindable;
            button._borderView.BackgroundColor = button.BorderColor;
            button._borderView.Padding = new Thickness(button.BorderWidth);
            // Both frames get the same radius so the inner corners follow the outer ones.
            button._borderView.CornerRadius = button._mainView.CornerRadius = button.BorderRadius;
            // The layout is painted as well, so its background matches the inner frame.
            button._mainView.BackgroundColor = button._controlLayout.BackgroundColor = button.BackGroundColor;
            button._controlLayout.Orientation = button.Orientation;
            button._image.HeightRequest = button._image.WidthRequest = button.ImageSize;
            // Unlike SvgImage.PathName, this takes the full manifest resource name with no prefix
            // added; null and empty both clear the image. A new source object is built on every
            // call, whichever property changed.
            button._image.Source = string.IsNullOrEmpty(button.ImageSource) ? null : SvgImageSource.FromResource(button.ImageSource, typeof(SvgImageButton).GetTypeInfo().Assembly);
            button._text.Text = button.Text;
            button._text.TextColor = button.TextColor;
            button._text.FontSize = button.FontSize;
            button._text.FontAttributes = button.FontAttributes;
        }
    }
}
