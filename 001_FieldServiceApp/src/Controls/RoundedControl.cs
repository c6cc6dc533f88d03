/*
 * A Frame preset as a 35-high, transparent, shadowed pill with a dark border that fills the width.
 * It is used as the outer shell of the rounded picker.
 */
using Xamarin.Forms;

namespace FieldServiceApp.Controls
{
    public class RoundedControl : Frame
    {
        public RoundedControl()
        {
            // This radius is half of the 35 height, which gives the ends a full semicircle.
            CornerRadius = 17.5f;
            HeightRequest = 35;
            BackgroundColor = Color.Transparent;
            Padding = 0;
            HasShadow = true;
            BorderColor = Color.FromHex("#343a40");
            VerticalOptions = LayoutOptions.Center;
            HorizontalOptions = LayoutOptions.FillAndExpand;
        }
    }
}
