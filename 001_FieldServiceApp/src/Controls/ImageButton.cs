/*
 * Builds a tappable button from an image and a label, wrapped in two nested frames so that a
 * border color, a border width and a corner radius can be drawn around a filled inner area.
 * Bindable properties on the control are copied onto the inner views inside OnPropertyChanged, so
 * each setting reaches the visual tree only when its value changes. A single tap recognizer first
 * runs the bound command if it can execute, then raises ButtonTapped, then plays a short pulse
 * animation on the image.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using FFImageLoading.Svg.Forms;
using Xamarin.Forms;

namespace FieldServiceApp.Controls
{
    /// <summary>
    /// A ContentView whose content is a fixed tree: _borderView holds _mainView, which holds
    /// _controlLayout, which holds _image followed by _text.
    /// </summary>
    public class ImageButton : ContentView
    {
        /// <summary>
        /// Length of each animation phase in milliseconds; a tap runs two phases, so the pulse
        /// lasts about 200 ms.
        /// </summary>
        private const uint Time = 100;
        /// <summary>
        /// Outer frame: its BackgroundColor is BorderColor and its Padding is BorderWidth, so the
        /// border is the strip of padding showing around _mainView.
        /// </summary>
        private readonly Frame _borderView;
        private readonly StackLayout _controlLayout;
        private readonly Image _image;
        /// <summary>
        /// Inner frame filled with BackGroundColor; it shares CornerRadius with _borderView so the
        /// rim follows the same rounded outline.
        /// </summary>
        private readonly Frame _mainView;
        private readonly Label _text;

        public ImageButton()
        {
            // With Padding 0 and no BorderWidth set, _mainView covers the outer frame completely
            // and no border shows. With BorderWidth 2, a 2-unit rim of BorderColor appears on
            // every side.
            _borderView = new Frame
            {
                VerticalOptions = LayoutOptions.FillAndExpand, HorizontalOptions = LayoutOptions.FillAndExpand,
                Padding = 0
            };

            _mainView = new Frame
            {
                VerticalOptions = LayoutOptions.FillAndExpand, HorizontalOptions = LayoutOptions.FillAndExpand,
                Padding = 0
            };

            // Spacing 10 and Padding 5 are the starting values; Spacing and InnerPadding replace
            // them only once those properties are set.
            _controlLayout = new StackLayout
            {
                VerticalOptions = LayoutOptions.CenterAndExpand, HorizontalOptions = LayoutOptions.CenterAndExpand,
                Spacing = 10, Padding = 5
            };

            var tapGestureRecognizer = new TapGestureRecognizer();
            // Order inside the handler: the command is checked and executed, then the event fires,
            // then the animation runs. The event fires even when the command is null or CanExecute
            // returns false.
            tapGestureRecognizer.Tapped += async (s, e) =>
            {
                // Parameter is a string and is passed unchanged to both CanExecute and Execute. A
                // null command skips this step without an error.
                if (ButtonCommand != null && ButtonCommand.CanExecute(Parameter)) ButtonCommand.Execute(Parameter);

                ButtonTapped?.Invoke(this, EventArgs.Empty);
                // The first phase scales the image to 1.2 and fades it to 0.5 at the same time.
                // Both animations run in parallel for Time milliseconds.
                await Task.WhenAll(_image.ScaleTo(1.2, Time), _image.FadeTo(0.5, Time)).ConfigureAwait(false);
                // The second phase returns the image to scale 1 and opacity 1, so it ends at these
                // fixed values after every tap.
                await Task.WhenAll(_image.ScaleTo(1, Time), _image.FadeTo(1, Time)).ConfigureAwait(false);
            };

            // One recognizer instance is registered on both the control and the inner layout, so
            // both routes lead to the same handler.
            GestureRecognizers.Add(tapGestureRecognizer);
            _controlLayout.GestureRecognizers.Add(tapGestureRecognizer);

            // The label starts at the platform's Small named font size. This value stays until
            // FontSize is assigned.
            _text = new Label
            {
                VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.Center,
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))
            };

            _image = new Image {VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.Center};

            _controlLayout.Children.Add(_image);
            _controlLayout.Children.Add(_text);

            // Nesting happens here, after all children exist. Content is set through base so the
            // frame tree becomes the ContentView's only child.
            _mainView.Content = _controlLayout;
            _borderView.Content = _mainView;
            base.Content = _borderView;
        }

        /// <summary>
        /// A plain CLR property that writes straight to the layout, with no bindable backing.
        /// ButtonOrientation writes to the same layout, so the last one set decides the
        /// orientation.
        /// </summary>
        public StackOrientation Orientation
        {
            get => _controlLayout.Orientation;
            set => _controlLayout.Orientation = value;
        }

        public string Parameter
        {
            get => (string) GetValue(ParameterProperty);
            set => SetValue(ParameterProperty, value);
        }

        public ICommand ButtonCommand
        {
            get => (ICommand) GetValue(ButtonCommandProperty);
            set => SetValue(ButtonCommandProperty, value);
        }

        /// <summary>
        /// The type converters on this and the other properties let XAML attributes given as
        /// strings be parsed into colors, font sizes, font attributes and text decorations.
        /// </summary>
        [TypeConverter(typeof(ColorTypeConverter))]
        public Color BackGroundColor
        {
            get => (Color) GetValue(BackGroundColorProperty);
            set => SetValue(BackGroundColorProperty, value);
        }

        [TypeConverter(typeof(ColorTypeConverter))]
        public Color BorderColor
        {
            get => (Color) GetValue(BorderColorProperty);
            set => SetValue(BorderColorProperty, value);
        }

        public bool HasShadow
        {
            get => (bool) GetValue(HasShadowProperty);
            set => SetValue(HasShadowProperty, value);
        }

        public float CornerRadius
        {
            get => (float) GetValue(CornerRadiusProperty);
            set => SetValue(CornerRadiusProperty, value);
        }

        public Thickness BorderWidth
        {
            get => (Thickness) GetValue(BorderWidthProperty);
            set => SetValue(BorderWidthProperty, value);
        }

        [TypeConverter(typeof(FontAttributesConverter))]
        public FontAttributes FontAttributes
        {
            get => (FontAttributes) GetValue(FontAttributesProperty);
            set => SetValue(FontAttributesProperty, value);
        }

        [TypeConverter(typeof(FontSizeConverter))]
        public double FontSize
        {
            get => (double) GetValue(FontSizeProperty);
            set => SetValue(FontSizeProperty, value);
        }

        public double ImageHeight
        {
            get => (double) GetValue(ImageHeightProperty);
            set => SetValue(ImageHeightProperty, value);
        }

        public double ImageWidth
        {
            get => (double) GetValue(ImageWidthProperty);
            set => SetValue(ImageWidthProperty, value);
        }

        public ImageSource ImageSource
        {
            get => (ImageSource) GetValue(ImageSourceProperty);
            set => SetValue(ImageSourceProperty, value);
        }

        public Aspect Aspect
        {
            get => (Aspect) GetValue(AspectProperty);
            set => SetValue(AspectProperty, value);
        }


        /// <summary>
        /// Passes through the image's own loading state. It is read-only and not bindable, so no
        /// property-change notification is raised for it here.
        /// </summary>
        public bool IsLoading => _image.IsLoading;

        public bool IsAnimationPlaying
        {
            get => (bool) GetValue(IsAnimationPlayingProperty);
            set => SetValue(IsAnimationPlayingProperty, value);
        }

        public double ImageOpacity
        {
            get => (double) GetValue(ImageOpacityProperty);
            set => SetValue(ImageOpacityProperty, value);
        }

        public StackOrientation ButtonOrientation
        {
            get => (StackOrientation) GetValue(ButtonOrientationProperty);
            set => SetValue(ButtonOrientationProperty, value);
        }

        public double Spacing
        {
            get => (double) GetValue(SpacingProperty);
            set => SetValue(SpacingProperty, value);
        }

        public Thickness InnerPadding
        {
            get => (Thickness) GetValue(InnerPaddingProperty);
            set => SetValue(InnerPaddingProperty, value);
        }

        public string Text
        {
            get => (string) GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        [TypeConverter(typeof(ColorTypeConverter))]
        public Color TextColor
        {
            get => (Color) GetValue(TextColorProperty);
            set => SetValue(TextColorProperty, value);
        }

        [TypeConverter(typeof(TextDecorationConverter))]
        public TextDecorations TextDecorations
        {
            get => (TextDecorations) GetValue(TextDecorationsProperty);
            set => SetValue(TextDecorationsProperty, value);
        }

        public double ImageRotation
        {
            get => (double) GetValue(ImageRotationProperty);
            set => SetValue(ImageRotationProperty, value);
        }

        public static readonly BindableProperty ButtonCommandProperty =
            BindableProperty.Create(nameof(ButtonCommand), typeof(ICommand), typeof(ProfileImage), default(ICommand),
                BindingMode.TwoWay);

        /// <summary>
        /// This and the following bindable properties use the default value of their type and the
        /// default binding mode. The inner views pick them up only through OnPropertyChanged.
        /// </summary>
        public static readonly BindableProperty BackGroundColorProperty =
            BindableProperty.Create(nameof(BackGroundColor), typeof(Color), typeof(ImageButton));

        public static readonly BindableProperty BorderColorProperty =
            BindableProperty.Create(nameof(BorderColor), typeof(Color), typeof(ImageButton));


        public static readonly BindableProperty ParameterProperty =
            BindableProperty.Create(nameof(Parameter), typeof(string), typeof(ImageButton));

        public static readonly BindableProperty HasShadowProperty =
            BindableProperty.Create(nameof(HasShadow), typeof(bool), typeof(ImageButton));

        public static readonly BindableProperty CornerRadiusProperty =
            BindableProperty.Create(nameof(CornerRadius), typeof(float), typeof(ImageButton));

        public static readonly BindableProperty BorderWidthProperty =
            BindableProperty.Create(nameof(BorderWidth), typeof(Thickness), typeof(ImageButton));

        public static readonly BindableProperty FontAttributesProperty =
            BindableProperty.Create(nameof(FontAttributes), typeof(FontAttributes), typeof(ImageButton));

        public static readonly BindableProperty FontSizeProperty =
            BindableProperty.Create(nameof(FontSize), typeof(double), typeof(ImageButton));

        public static readonly BindableProperty ImageHeightProperty =
            BindableProperty.Create(nameof(ImageHeight), typeof(double), typeof(ImageButton));

        public static readonly BindableProperty ImageWidthProperty =
            BindableProperty.Create(nameof(ImageWidth), typeof(double), typeof(ImageButton));

        public static readonly BindableProperty ImageSourceProperty =
            BindableProperty.Create(nameof(ImageSource), typeof(ImageSource), typeof(ImageButton));

        public static readonly BindableProperty IsAnimationPlayingProperty =
            BindableProperty.Create(nameof(IsAnimationPlaying), typeof(bool), typeof(ImageButton));

        public static readonly BindableProperty ImageOpacityProperty =
            BindableProperty.Create(nameof(ImageOpacity), typeof(double), typeof(ImageButton));

        public static readonly BindableProperty ButtonOrientationProperty =
            BindableProperty.Create(nameof(ButtonOrientation), typeof(StackOrientation), typeof(ImageButton));

        public static readonly BindableProperty SpacingProperty =
            BindableProperty.Create(nameof(Spacing), typeof(double), typeof(ImageButton));

        public static readonly BindableProperty InnerPaddingProperty =
            BindableProperty.Create(nameof(InnerPadding), typeof(Thickness), typeof(ImageButton));

        public static readonly BindableProperty AspectProperty =
            BindableProperty.Create(nameof(Aspect), typeof(Aspect), typeof(ImageButton));

        public static readonly BindableProperty TextProperty =
            BindableProperty.Create(nameof(Text), typeof(string), typeof(ImageButton));

        public static readonly BindableProperty TextColorProperty =
            BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(ImageButton));

        public static readonly BindableProperty TextDecorationsProperty =
            BindableProperty.Create(nameof(TextDecorations), typeof(TextDecorations), typeof(ImageButton));

        public static readonly BindableProperty ImageRotationProperty =
            BindableProperty.Create(nameof(ImageRotation), typeof(double), typeof(ImageButton));

        /// <summary>
        /// Raised on every tap after the command step, with EventArgs.Empty and this control as the
        /// sender.
        /// </summary>
        public event EventHandler ButtonTapped;

        /// <summary>
        /// Maps each changed bindable property onto its target inner view. Because this runs only
        /// on a change, properties never assigned leave the constructor's values in place, such as
        /// label size Small, spacing 10 and padding 5. The checks are separate if statements, but
        /// each name matches at most one of them.
        /// </summary>
        protected override void OnPropertyChanged(string propertyName = null)
        {
            // The base call comes first so that normal change notification still happens before
            // the inner views are updated.
            base.OnPropertyChanged(propertyName);

            if (propertyName == BackGroundColorProperty.PropertyName)
            {
                // The color is applied to both the inner frame and the layout it contains, so the
                // area behind the image and text matches the frame.
                _mainView.BackgroundColor = BackGroundColor;
                _controlLayout.BackgroundColor = BackGroundColor;
            }

            if (propertyName == BorderColorProperty.PropertyName) _borderView.BackgroundColor = BorderColor;

            if (propertyName == HasShadowProperty.PropertyName) _borderView.HasShadow = HasShadow;

            if (propertyName == CornerRadiusProperty.PropertyName)
            {
                // The radius goes to both frames so the inner fill and the border rim keep the
                // same rounded corners.
                _borderView.CornerRadius = CornerRadius;
                _mainView.CornerRadius = CornerRadius;
            }

            // The Thickness becomes the outer frame's padding, so each side can have its own
            // border width. For example, Thickness(0, 0, 0, 2) draws only a bottom rim of 2 units.
            if (propertyName == BorderWidthProperty.PropertyName) _borderView.Padding = BorderWidth;

            if (propertyName == FontAttributesProperty.PropertyName) _text.FontAttributes = FontAttributes;

            if (propertyName == FontSizeProperty.PropertyName) _text.FontSize = FontSize;

            // This and the width check below set size requests on the image, not fixed sizes.
            // Until they are set, the image sizes itself from its source and Aspect.
            if (propertyName == ImageHeightProperty.PropertyName) _image.HeightRequest = ImageHeight;

            if (propertyName == ImageWidthProperty.PropertyName) _image.WidthRequest = ImageWidth;

            if (propertyName == ImageSourceProperty.PropertyName) _image.Source = ImageSource;

            if (propertyName == IsAnimationPlayingProperty.PropertyName) _image.IsAnimationPlaying = IsAnimationPlaying;

            // Sets the image's resting opacity. The next tap ends its animation at opacity 1
            // rather than at this value.
            if (propertyName == ImageOpacityProperty.PropertyName) _image.Opacity = ImageOpacity;

            // Updates the same layout orientation that the Orientation property writes to.
            if (propertyName == ButtonOrientationProperty.PropertyName)
                _controlLayout.Orientation = ButtonOrientation;

            if (propertyName == SpacingProperty.PropertyName) _controlLayout.Spacing = Spacing;

            if (propertyName == InnerPaddingProperty.PropertyName) _controlLayout.Padding = InnerPadding;

            if (propertyName == TextProperty.PropertyName) _text.Text = Text;

            if (propertyName == AspectProperty.PropertyName) _image.Aspect = Aspect;

            if (propertyName == TextColorProperty.PropertyName) _text.TextColor = TextColor;

            if (propertyName == TextDecorationsProperty.PropertyName) _text.TextDecorations = TextDecorations;

            // Rotation is in degrees and is applied around the image's own anchor. The scale and
            // fade animations run independently of this value.
            if (propertyName == ImageRotationProperty.PropertyName) _image.Rotation = ImageRotation;
        }
    }
}
