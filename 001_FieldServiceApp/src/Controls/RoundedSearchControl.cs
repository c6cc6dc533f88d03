/*
 * Composes a search field from the find.svg icon and a BorderlessEntry, side by side in a
 * horizontal StackLayout inside a RoundedControl. The entry is a public readonly field, not a
 * bindable property, so callers read its Text or handle its events on SearchText directly.
 */
using FFImageLoading.Svg.Forms;
using Xamarin.Forms;

namespace FieldServiceApp.Controls
{
    /// <summary>
    /// A rounded search field; the text is typed into <see cref="SearchText"/>.
    /// </summary>
    public class RoundedSearchControl : ContentView
    {
        public readonly BorderlessEntry SearchText;

        public RoundedSearchControl()
        {
            // FillAndExpand lets the entry take all the width left over after the 20-unit-high
            // icon and the 10-unit side padding.
            SearchText = new BorderlessEntry
            {
                Placeholder = "Search...",
                FontSize = 14,
                TextColor = Color.FromHex("#142846"),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center
            };

            Content = new RoundedControl
            {
                Content = new StackLayout
                {
                    Padding = new Thickness(10, 0),
                    Orientation = StackOrientation.Horizontal,
                    VerticalOptions = LayoutOptions.Center,
                    Children =
                    {
                        new SvgCachedImage
                        {
                            Source = SvgImageSource.FromResource("FieldServiceApp.Resources.Images.General.find.svg"),
                            HeightRequest = 20,
                            VerticalOptions = LayoutOptions.Center
                        },
                        SearchText
                    }
                }
            };
        }
    }
}
