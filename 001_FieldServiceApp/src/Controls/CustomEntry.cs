/*
 * Declares three bindable properties for the border of an Entry with no change callbacks, so
 * nothing in this class applies them; they only hold values for whatever reads them. The defaults
 * are a gray border, a radius of 0.0 and curved corners off.
 */
using Xamarin.Forms;

namespace FieldServiceApp.Controls
{
    /// <summary>
    /// <see cref="Entry"/> with a rounded, coloured border (drawn by the platform renderer).
    /// </summary>
    public class CustomEntry : Entry
    {
        public static readonly BindableProperty BorderColorProperty = BindableProperty.Create(nameof(BorderColor), typeof(Color), typeof(CustomEntry), Color.Gray);
        /// <summary>
        /// The default is written 0.0 because BindableProperty.Create checks the default against
        /// the declared type, and an int 0 would not match double.
        /// </summary>
        public static readonly BindableProperty CornerRadiusProperty = BindableProperty.Create(nameof(CornerRadius), typeof(double), typeof(CustomEntry), 0.0);
        public static readonly BindableProperty IsCurvedCornersEnabledProperty = BindableProperty.Create(nameof(IsCurvedCornersEnabled), typeof(bool), typeof(CustomEntry), false);

        public Color BorderColor
        {
            get => (Color)GetValue(BorderColorProperty);
            set => SetValue(BorderColorProperty, value);
        }

        public double CornerRadius
        {
            get => (double)GetValue(CornerRadiusProperty);
            set => SetValue(CornerRadiusProperty, value);
        }

        public bool IsCurvedCornersEnabled
        {
            get => (bool)GetValue(IsCurvedCornersEnabledProperty);
            set => SetValue(IsCurvedCornersEnabledProperty, value);
        }
    }
}
