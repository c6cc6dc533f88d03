/*
 * Builds a header row for a grouped events list: a grey bar 64 units high with a bold Prefix label
 * and a bold ShortDate label side by side, and a shadow image directly beneath it. Both texts come
 * from bindings on the cell's BindingContext, and the header keeps 5 units of space above and
 * below.
 */
using System.Reflection;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using FieldServiceApp.Helpers;

namespace FieldServiceApp.Views.ViewCellTemplates
{
    public class EventsGroupHeader : ViewCell
    {
        public EventsGroupHeader()
        {
            var shadowImage = new Image {
                Source = ImageSource.FromResource("FieldServiceApp.Resources.Images.barshadow.png", typeof(ImageResourceExtension).GetTypeInfo().Assembly),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Aspect = Aspect.AspectFill
            };

            var name = new Label
            {
                FontAttributes = FontAttributes.Bold,
                TextColor = Color.FromHex("#142846"),
                Margin = new Thickness(10,0,0,0),
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center
            };
            var date = new Label
            {
                FontAttributes = FontAttributes.Bold,
                TextColor = Color.FromHex("#142846"),
                 HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.Center
            };


            name.SetBinding(Label.TextProperty, "Prefix");
            date.SetBinding(Label.TextProperty, "ShortDate");

            View = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Spacing = 0,
                Children =
                {
                       new StackLayout
                    {
                        BackgroundColor = Color.FromHex("#d6d6d6"),
                        Orientation = StackOrientation.Horizontal,
                        Spacing = 0,
                        HeightRequest = 64,
                        Children =
                        {
                            name,
                            date
                        }
                    },
                    shadowImage

                }
            };

            View.Margin = new Thickness(0, 5, 0, 5);
        }
    }
}
