/*
 * Combines a borderless picker and a drop-down arrow icon in one horizontal row inside a
 * RoundedControl, so the pair reads as a single field. Picker is a public field, so callers set
 * its items and selection on it directly. Tapping the arrow moves focus to the picker.
 */
using FFImageLoading.Svg.Forms;
using Xamarin.Forms;

namespace FieldServiceApp.Controls
{
    public class RoundedPicker : ContentView
    {

        public BorderlessPicker Picker;

        public RoundedPicker()
        {
            var control = new RoundedControl();
            var  controlLayout = new StackLayout
            {
                Padding = new Thickness(10, 0),
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
                Spacing=0
            };

            // The micro named font size and the fixed text colour are set only here, so callers
            // change them on Picker itself.
            Picker = new BorderlessPicker
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
                FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Picker)),
                TextColor = Color.FromHex("#142846"),
                Margin = new Thickness(0,0,5,0),
            };

            var dropDownImage = new SvgCachedImage()
            {
                Source = SvgImageSource.FromResource("FieldServiceApp.Resources.Images.General.drop_down.svg", null, 0, 0, true, null),
                
                HeightRequest = 25,
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center
            };

           
                var tapGestureRecognizer = new TapGestureRecognizer();
           
            // Only the arrow icon carries this recognizer; taps on the picker are handled by the
            // picker itself.
            tapGestureRecognizer.Tapped += (s, e) =>
                {
                    // handle the tap
                    Picker.Focus();
                };
                dropDownImage.GestureRecognizers.Add(tapGestureRecognizer);
            controlLayout.Children.Add(Picker);
            controlLayout.Children.Add(dropDownImage);

            control.Content = controlLayout;
            this.Content = control;
        }

    }
}
