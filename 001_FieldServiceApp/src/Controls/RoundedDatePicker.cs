/*
 * A date picker placed inside a RoundedControl pill, next to a drop-down arrow icon in a
 * horizontal row. The arrow is an SVG loaded through FFImageLoading from an embedded resource.
 * Tapping it calls Focus on the picker, so the arrow acts as a second way to open it. The picker
 * is exposed as a public field so that callers can read or set its date and handle its events
 * directly.
 */
using FFImageLoading.Svg.Forms;
using Xamarin.Forms;

namespace FieldServiceApp.Controls
{
    public class RoundedDatePicker : ContentView
    {
        /// <summary>
        /// This field is assigned inside the object initializer below. The arrow's tap command
        /// reads it only when invoked, and by then it has already been set.
        /// </summary>
        public BorderlessDatePicker DatePicker;
        public RoundedDatePicker()
        {
            // The inner padding of 10 on each side keeps the bold date text and the arrow away
            // from the rounded ends.
            Content = new RoundedControl()
            {
                Padding = 0,
                Content = new StackLayout()
                {
                    Padding = new Thickness(10, 0),
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    VerticalOptions = LayoutOptions.Center,
                    Spacing = 0,
                    Children =
                    {
                        (DatePicker = new BorderlessDatePicker()
                            {
                                HorizontalOptions = LayoutOptions.Start,
                                VerticalOptions = LayoutOptions.Center,
                                FontSize = 14,
                                FontAttributes = FontAttributes.Bold,
                                TextColor = Color.FromHex("#142846"),
                                Margin = new Thickness(0, 0, 5, 0)
                            }),
                           new SvgCachedImage()
                           {
                            Source = SvgImageSource.FromResource("FieldServiceApp.Resources.Images.General.drop_down.svg"),
                            HeightRequest = Device.Idiom == TargetIdiom.Phone ? 17.5 : 25,
                            HorizontalOptions = LayoutOptions.Start,
                            VerticalOptions = LayoutOptions.Center,
                            GestureRecognizers = { new TapGestureRecognizer { Command = new Command(() => DatePicker.Focus()) } }
                           }
                    }
                }
            };
        }
    }
}
