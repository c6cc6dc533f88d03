/*
 * Builds a rounded, bordered multi-line text input by nesting an inner editor inside a scroll
 * view, a padded stack layout and two frames, and exposes styling and behaviour as bindable
 * properties on the outer view. Those properties do nothing by themselves: OnPropertyChanged
 * copies each newly set value onto the matching inner view, so a value reaches the inner views
 * only once it is set or bound. Text flows both ways, from the bindable property into the inner
 * editor and back through its TextChanged handler. A tap on the control runs an optional command,
 * raises Tapped and then toggles focus on the editor.
 */
using System;
using System.Windows.Input;
using Xamarin.Forms;

namespace FieldServiceApp.Controls
{
    public class RoundedEditor : ContentView
    {
        /// <summary>
        /// Distinct from the inherited BackgroundColor by letter case; this one paints the inner
        /// frame and layout, while the inherited one would sit behind the outer frame.
        /// </summary>
        public readonly static BindableProperty BackGroundColorProperty = BindableProperty.Create(nameof(BackGroundColor), typeof(Color), typeof(RoundedEditor));
        public readonly static BindableProperty BorderColorProperty = BindableProperty.Create(nameof(BorderColor), typeof(Color), typeof(RoundedEditor));
        /// <summary>
        /// A Thickness, so each side can differ; it becomes the outer frame's padding, and that
        /// frame's colour shows through the gap as the border, e.g. Thickness(2) leaves a 2-unit
        /// ring of BorderColor around the inner frame.
        /// </summary>
        public readonly static BindableProperty BorderWidthProperty = BindableProperty.Create(nameof(BorderWidth), typeof(Thickness), typeof(RoundedEditor));
        /// <summary>
        /// Two-way by default; the tap handler below runs this command with a null parameter.
        /// </summary>
        public readonly static BindableProperty EditorCommandProperty = BindableProperty.Create(nameof(EditorCommand), typeof(System.Windows.Input.ICommand), typeof(RoundedEditor), null, defaultBindingMode: BindingMode.TwoWay);
        public readonly static BindableProperty CornerRadiusProperty = BindableProperty.Create(nameof(CornerRadius), typeof(float), typeof(RoundedEditor));
        public readonly static BindableProperty FontAttributesProperty = BindableProperty.Create(nameof(FontAttributes), typeof(FontAttributes), typeof(RoundedEditor));
        public readonly static BindableProperty FontSizeProperty = BindableProperty.Create(nameof(FontSize), typeof(double), typeof(RoundedEditor));
        public readonly static BindableProperty HasShadowProperty = BindableProperty.Create(nameof(HasShadow), typeof(bool), typeof(RoundedEditor));
        public readonly static BindableProperty AutoSizeProperty = BindableProperty.Create(nameof(AutoSize), typeof(EditorAutoSizeOption), typeof(RoundedEditor));
        public readonly static BindableProperty InnerPaddingProperty = BindableProperty.Create(nameof(InnerPadding), typeof(Thickness), typeof(RoundedEditor));
        public readonly static BindableProperty ParameterProperty = BindableProperty.Create(nameof(Parameter), typeof(string), typeof(RoundedEditor));
        public readonly static BindableProperty PlaceholderColorProperty = BindableProperty.Create(nameof(PlaceholderColor), typeof(Color), typeof(RoundedEditor));
        public readonly static BindableProperty PlaceHolderProperty = BindableProperty.Create(nameof(PlaceHolder), typeof(string), typeof(RoundedEditor));
        public readonly static BindableProperty TextColorProperty = BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(RoundedEditor));
        /// <summary>
        /// Two-way by default so text typed into the inner editor reaches a bound view model
        /// through the TextChanged handler in the constructor.
        /// </summary>
        public readonly static BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(RoundedEditor), null, defaultBindingMode: BindingMode.TwoWay);

        public readonly static BindableProperty IsReadOnlyProperty = BindableProperty.Create(
            propertyName: nameof(IsReadOnly),
            returnType: typeof(bool),
            declaringType: typeof(RoundedEditor),
            defaultValue: false);

        /// <summary>
        /// Defaults to true; a change is pushed to the editor and to all three container views, not
        /// just the editor.
        /// </summary>
        public readonly static BindableProperty IsEnabledProperty = BindableProperty.Create(
            propertyName: nameof(IsEnabled),
            returnType: typeof(bool),
            declaringType: typeof(RoundedEditor),
            defaultValue: true);

        public readonly static BindableProperty IsSpellCheckEnabledProperty = BindableProperty.Create(
            propertyName: nameof(IsSpellCheckEnabled),
            returnType: typeof(bool),
            declaringType: typeof(RoundedEditor),
            defaultValue: false);

        public readonly static BindableProperty IsTextPredictionEnabledProperty = BindableProperty.Create(
          propertyName: nameof(IsTextPredictionEnabled),
          returnType: typeof(bool),
          declaringType: typeof(RoundedEditor),
          defaultValue: false);

        /// <summary>
        /// No default is given, so this reads 0 until set; because values are forwarded only on
        /// change, an unset control leaves the inner editor with its own limit.
        /// </summary>
        public readonly static BindableProperty MaxLengthProperty = BindableProperty.Create(
           propertyName: nameof(MaxLength),
           returnType: typeof(int),
           declaringType: typeof(RoundedEditor));

        public int MaxLength
        {
            get { return (int)GetValue(MaxLengthProperty); }
            set { SetValue(MaxLengthProperty, value); }
        }

        public bool IsReadOnly
        {
            get { return (bool)GetValue(IsReadOnlyProperty); }
            set { SetValue(IsReadOnlyProperty, value); }
        }

        public bool IsEnabled
        {
            get { return (bool)GetValue(IsEnabledProperty); }
            set { SetValue(IsEnabledProperty, value); }
        }

        public bool IsSpellCheckEnabled
        {
            get { return (bool)GetValue(IsSpellCheckEnabledProperty); }
            set { SetValue(IsSpellCheckEnabledProperty, value); }
        }

        public bool IsTextPredictionEnabled
        {
            get { return (bool)GetValue(IsTextPredictionEnabledProperty); }
            set { SetValue(IsTextPredictionEnabledProperty, value); }
        }

        public EditorAutoSizeOption AutoSize
        {
            get { return (EditorAutoSizeOption)GetValue(AutoSizeProperty); }
            set { SetValue(AutoSizeProperty, value); }
        }

        [TypeConverter(typeof(ColorTypeConverter))]
        public Color BackGroundColor
        {
            get { return (Color)GetValue(BackGroundColorProperty); }
            set { SetValue(BackGroundColorProperty, value); }
        }

        [TypeConverter(typeof(ColorTypeConverter))]
        public Color BorderColor
        {
            get { return (Color)GetValue(BorderColorProperty); }
            set { SetValue(BorderColorProperty, value); }
        }

        public Thickness BorderWidth
        {
            get { return (Thickness)GetValue(BorderWidthProperty); }
            set { SetValue(BorderWidthProperty, value); }
        }

        public float CornerRadius
        {
            get { return (float)GetValue(CornerRadiusProperty); }
            set { SetValue(CornerRadiusProperty, value); }
        }

        public System.Windows.Input.ICommand EditorCommand
        {
            get { return (System.Windows.Input.ICommand)GetValue(EditorCommandProperty); }
            set { SetValue(EditorCommandProperty, value); }
        }

        [TypeConverter(typeof(FontAttributesConverter))]
        public FontAttributes FontAttributes
        {
            get { return (FontAttributes)GetValue(FontAttributesProperty); }
            set { SetValue(FontAttributesProperty, value); }
        }

        [TypeConverter(typeof(FontSizeConverter))]
        public double FontSize
        {
            get { return (double)GetValue(FontSizeProperty); }
            set { SetValue(FontSizeProperty, value); }
        }

        public bool HasShadow
        {
            get { return (bool)GetValue(HasShadowProperty); }
            set { SetValue(HasShadowProperty, value); }
        }

        public Thickness InnerPadding
        {
            get { return (Thickness)GetValue(InnerPaddingProperty); }
            set { SetValue(InnerPaddingProperty, value); }
        }
        public string Parameter
        {
            get { return (string)GetValue(ParameterProperty); }
            set { SetValue(ParameterProperty, value); }
        }
        public string PlaceHolder
        {
            get { return (string)GetValue(PlaceHolderProperty); }
            set { SetValue(PlaceHolderProperty, value); }
        }

        [TypeConverter(typeof(ColorTypeConverter))]
        public Color PlaceholderColor
        {
            get { return (Color)GetValue(PlaceholderColorProperty); }
            set { SetValue(PlaceholderColorProperty, value); }
        }

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        [TypeConverter(typeof(ColorTypeConverter))]
        public Color TextColor
        {
            get { return (Color)GetValue(TextColorProperty); }
            set { SetValue(TextColorProperty, value);}

        }

        /// <summary>
        /// Public so callers can reach the inner editor directly, but anything set on it that way
        /// is overwritten the next time the matching property on this view changes.
        /// </summary>
        public readonly BorderlessEditor Editor = new BorderlessEditor()
        {
            HorizontalOptions = LayoutOptions.FillAndExpand,
            VerticalOptions = LayoutOptions.FillAndExpand
        };
        /// <summary>
        /// Inner frame: takes BackGroundColor and CornerRadius, and has zero padding so the scroll
        /// view fills it.
        /// </summary>
        readonly Frame _mainView = new Frame
        {
            CornerRadius = 5,
            Padding = new Thickness(0),
            HasShadow=false
        };

        /// <summary>
        /// Outer frame, gray until BorderColor is set; with zero padding the inner frame covers it
        /// completely, so no border shows until BorderWidth is given.
        /// </summary>
        readonly Frame _borderView = new Frame
        {
            BackgroundColor = Color.Gray,
            CornerRadius = 5,
            Padding = new Thickness(0),
            HasShadow = false
        };

        /// <summary>
        /// Holds the editor; its padding of 5 (replaced by InnerPadding) is the gap between the
        /// inner frame's edge and the text.
        /// </summary>
        readonly StackLayout _controlLayout = new StackLayout
        {
            VerticalOptions = LayoutOptions.FillAndExpand,
            HorizontalOptions = LayoutOptions.FillAndExpand,
            Padding = new Thickness(5)
        };

        /// <summary>
        /// Raised on every tap, after EditorCommand has had its chance to run and before focus is
        /// toggled.
        /// </summary>
        public event EventHandler Tapped;

        public RoundedEditor()
        {
            // Sits between the inner frame and the layout so the layout's content can scroll
            // within the frame.
            var scrollView = new ScrollView
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
            };




            // One recognizer instance serves both the outer view and the inner layout, so both
            // share this handler.
            var tapGestureRecognizer = new TapGestureRecognizer();
            tapGestureRecognizer.Tapped += (s, e) =>
            {
                // handle the tap
                if (EditorCommand != null && EditorCommand.CanExecute(null))
                {
                    EditorCommand.Execute(null);

                }

                Tapped?.Invoke(this, EventArgs.Empty);

                // Toggles focus: a tap on an editor that already has focus removes it, any other
                // tap gives it focus.
                if (Editor.IsFocused)
                {
                    Editor.Unfocus();
                }
                else
                {
                    Editor.Focus();
                }

            };
            // Attached to this view as well as to the inner layout below.
            this.GestureRecognizers.Add(tapGestureRecognizer);
            _controlLayout.GestureRecognizers.Add(tapGestureRecognizer);
            // Copies typed text into Text; the resulting OnPropertyChanged writes the same string
            // back into Editor.Text, and since that value is unchanged no further TextChanged
            // follows, which ends the round trip.
            Editor.TextChanged += (s, e) => Text = Editor.Text;
            _controlLayout.Children.Add(Editor);
            scrollView.Content = _controlLayout;

            // Completes the tree from the outside in: outer frame, inner frame, scroll view,
            // layout, editor.
            _mainView.Content = scrollView;
            _borderView.Content = _mainView;
            base.Content = _borderView;
        }

        /// <summary>
        /// The base call comes first so the PropertyChanged event is still raised; each branch then
        /// copies one property onto the inner views, and names with no branch, such as
        /// EditorCommand or Parameter, are not forwarded.
        /// </summary>
        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            if (propertyName == BackGroundColorProperty.PropertyName)
            {
                // Both views get the colour so the padding area around the editor matches the
                // inner frame.
                _mainView.BackgroundColor = BackGroundColor;
                _controlLayout.BackgroundColor = BackGroundColor;
            }
            else if (propertyName == BorderColorProperty.PropertyName)
            {
                // Fills the outer frame; it is visible only where BorderWidth leaves a gap around
                // the inner frame.
                _borderView.BackgroundColor = BorderColor;
            }
            else if (propertyName == HasShadowProperty.PropertyName)
            {
                // Only the outer frame carries the shadow.
                _borderView.HasShadow = HasShadow;
            }
            else if (propertyName == CornerRadiusProperty.PropertyName)
            {
                // Both frames take the same radius so the inner frame's corners follow the outer
                // border's.
                _borderView.CornerRadius = CornerRadius;
                _mainView.CornerRadius = CornerRadius;
            }
            else if (propertyName == BorderWidthProperty.PropertyName)
            {
                // The border width is the outer frame's padding, which exposes BorderColor around
                // the inner frame.
                _borderView.Padding = BorderWidth;
            }
            else if (propertyName == FontAttributesProperty.PropertyName)
            {
                Editor.FontAttributes = FontAttributes;
            }
            else if (propertyName == FontSizeProperty.PropertyName)
            {
                Editor.FontSize = FontSize;
            }
            else if (propertyName == TextColorProperty.PropertyName)
            {
                Editor.TextColor = TextColor;
            }
            else if (propertyName == PlaceHolderProperty.PropertyName)
            {
                Editor.Placeholder = PlaceHolder;
            }
            
            else if (propertyName == TextProperty.PropertyName)
            {
                // Pushes a bound or assigned value into the editor; when it equals the editor's
                // current text, nothing further is raised.
                Editor.Text = Text;
            }
            else if (propertyName == PlaceholderColorProperty.PropertyName)
            {
                Editor.PlaceholderColor = PlaceholderColor;
            }
            else if (propertyName == InnerPaddingProperty.PropertyName)
            {
                // Replaces the layout's default padding of 5.
                _controlLayout.Padding = InnerPadding;
            }
            else if (propertyName == AutoSizeProperty.PropertyName)
            {
                Editor.AutoSize = AutoSize;
            }
            else if (propertyName == IsReadOnlyProperty.PropertyName)
            {
                Editor.IsReadOnly = IsReadOnly;
            }
            else if (propertyName == IsEnabledProperty.PropertyName)
            {
                // The editor and all three containers take the same value.
                Editor.IsEnabled = IsEnabled;
                this._mainView.IsEnabled = IsEnabled;
                this._controlLayout.IsEnabled = IsEnabled;
                this._borderView.IsEnabled = IsEnabled;
            }
            else if (propertyName == IsSpellCheckEnabledProperty.PropertyName)
            {
                Editor.IsSpellCheckEnabled = IsSpellCheckEnabled;
            }
            else if (propertyName == IsTextPredictionEnabledProperty.PropertyName)
            {
                Editor.IsTextPredictionEnabled = IsTextPredictionEnabled;
            }
            else if (propertyName == MaxLengthProperty.PropertyName)
            {
                Editor.MaxLength = MaxLength;
            }

        }
    }
}
