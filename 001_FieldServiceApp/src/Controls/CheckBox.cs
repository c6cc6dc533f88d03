/*
 * Builds a tappable check box from a Frame holding a Label. A tap flips IsChecked, and every
 * bindable property sends its changes to one static Update that repaints the border, fill and mark
 * from the current values. The constructor calls Update once so the defaults are drawn before any
 * property is set. IsChecked binds two-way by default, so a tap writes back to a bound view-model
 * value.
 */
using Xamarin.Forms;

namespace FieldServiceApp.Controls
{
    /// <summary>
    /// A check box: a tap toggles <see cref="IsChecked"/>. When checked the box is filled with <see cref="Color"/>
    /// and shows the mark of <see cref="Type"/> in <see cref="TextColor"/>.
    /// </summary>
    public class CheckBox : ContentView
    {
        public enum CheckType
        {
            Box,
            Check,
            Cross
        }

        /// <summary>
        /// TwoWay by default, so the toggle made in the tap command flows back to the binding
        /// source; all four properties share Update as their change callback.
        /// </summary>
        public static readonly BindableProperty IsCheckedProperty = BindableProperty.Create(nameof(IsChecked), typeof(bool), typeof(CheckBox), false, BindingMode.TwoWay, propertyChanged: Update);
        public static readonly BindableProperty ColorProperty = BindableProperty.Create(nameof(Color), typeof(Color), typeof(CheckBox), Color.Gray, propertyChanged: Update);
        public static readonly BindableProperty TextColorProperty = BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(CheckBox), Color.White, propertyChanged: Update);
        public static readonly BindableProperty TypeProperty = BindableProperty.Create(nameof(Type), typeof(CheckType), typeof(CheckBox), CheckType.Box, propertyChanged: Update);

        private readonly Frame _box;
        private readonly Label _mark;

        public CheckBox()
        {
            _mark = new Label { HorizontalTextAlignment = TextAlignment.Center, VerticalTextAlignment = TextAlignment.Center };
            _box = new Frame { Padding = 0, HasShadow = false, CornerRadius = 3, HeightRequest = 22, WidthRequest = 22, Content = _mark };
            // The command checks IsEnabled itself, so a disabled box still gets taps but ignores
            // them; the toggle goes through the bindable property, which runs Update.
            GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(() => { if (IsEnabled) IsChecked = !IsChecked; }) });
            Content = _box;
            // Change callbacks do not run for default values, so without this call the border and
            // fill would stay unpainted until some property changed.
            Update(this, null, null);
        }

        public bool IsChecked
        {
            get => (bool)GetValue(IsCheckedProperty);
            set => SetValue(IsCheckedProperty, value);
        }

        public Color Color
        {
            get => (Color)GetValue(ColorProperty);
            set => SetValue(ColorProperty, value);
        }

        public Color TextColor
        {
            get => (Color)GetValue(TextColorProperty);
            set => SetValue(TextColorProperty, value);
        }

        public CheckType Type
        {
            get => (CheckType)GetValue(TypeProperty);
            set => SetValue(TypeProperty, value);
        }

        /// <summary>
        /// Ignores the old and new values and reads all four properties, so the result is the same
        /// whichever one changed. Example: checked with Type Cross gives a box filled with Color
        /// showing ✗ in TextColor; checked with Type Box gives the filled box with no mark;
        /// unchecked gives a transparent box bordered in Color, whatever the Type.
        /// </summary>
        private static void Update(BindableObject bindable, object oldValue, object newValue)
        {
            var checkBox = (CheckBox)bindable;
            checkBox._box.BorderColor = checkBox.Color;
            checkBox._box.BackgroundColor = checkBox.IsChecked ? checkBox.Color : Color.Transparent;
            checkBox._mark.TextColor = checkBox.TextColor;
            checkBox._mark.Text = !checkBox.IsChecked ? string.Empty : checkBox.Type == CheckType.Check ? "✓" : checkBox.Type == CheckType.Cross ? "✗" : string.Empty;
        }
    }
}
