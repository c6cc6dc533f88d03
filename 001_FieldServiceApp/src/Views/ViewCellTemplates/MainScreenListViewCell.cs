/*
 * Builds a list row cell with six bound text labels and a bound SVG status icon in a six-column
 * grid, wrapped in a horizontal stack whose background alternates between two greys. The
 * constructor does all the work. It sizes the labels for phone or other idioms, binds them to
 * properties of the row's binding context, places them in the grid, and sets the wrapper as the
 * cell's view. A static counter shared by every instance picks the background, so the shading
 * follows the order in which cells are constructed.
 */
using Xamarin.Forms;

namespace FieldServiceApp.Views.ViewCellTemplates
{
    public class MainScreenListViewCell : ViewCell
    {
        /// <summary>
        /// Shared by every instance and incremented once per construction; its parity picks the row
        /// background below.
        /// </summary>
        static int _backGroundChanger = 0;
        public MainScreenListViewCell()
        {
           
            var label1 = new Label
            {
                TextColor = Color.FromHex("#0059ad"),
                FontSize = Device.Idiom == TargetIdiom.Phone ? 9: Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
          
            var label2 = new Label
            {
                TextColor = Color.FromHex("#757575"),
                FontSize = Device.Idiom == TargetIdiom.Phone ? 9: Device.GetNamedSize(NamedSize.Small, typeof(Label))
            };

            var label6 = new Label
            {
                TextColor = Color.FromHex("#757575"),
                FontSize = Device.Idiom == TargetIdiom.Phone ? 9: Device.GetNamedSize(NamedSize.Small, typeof(Label))
            };

            var label3 = new Label
            {
                TextColor = Color.FromHex("#757575"),
                FontSize = Device.Idiom == TargetIdiom.Phone ? 9: Device.GetNamedSize(NamedSize.Small, typeof(Label)) ,
                IsVisible = Device.Idiom == TargetIdiom.Phone ? false : true
            };

            var label4 = new Label
            {
                TextColor = Color.FromHex("#757575"),
                FontSize = Device.Idiom == TargetIdiom.Phone ? 9: Device.GetNamedSize(NamedSize.Small, typeof(Label))
            };

            var label5 = new Label
            {
                TextColor = Color.FromHex("#757575"),
                FontSize = Device.Idiom == TargetIdiom.Phone ? 9: Device.GetNamedSize(NamedSize.Small, typeof(Label))
            };

            var statusImage = new FFImageLoading.Svg.Forms.SvgCachedImage
            {
                WidthRequest = Device.Idiom == TargetIdiom.Phone ? 26: 32,
                HeightRequest = Device.Idiom == TargetIdiom.Phone ? 26: 32,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center
            };
            // The last column is fixed at 40 on phone and 50 otherwise, and the rest is split
            // 3:2:2:2:2. For example, with 550 units left, column 0 gets 150 and each other star
            // column 100.
            var layout = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition {Height = GridLength.Auto},
                    new RowDefinition { Height = GridLength.Auto}
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition {Width = new GridLength(3,GridUnitType.Star)},
                    new ColumnDefinition {Width = new GridLength(2,GridUnitType.Star)},
                    new ColumnDefinition {Width = new GridLength(2,GridUnitType.Star)},
                    new ColumnDefinition {Width = new GridLength(2,GridUnitType.Star)},
                    new ColumnDefinition {Width = new GridLength(2,GridUnitType.Star)},
                     new ColumnDefinition {Width = new GridLength(Device.Idiom == TargetIdiom.Phone ? 40:50,GridUnitType.Absolute)},

                },
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Padding = new Thickness(5),
                RowSpacing = 0,
                ColumnSpacing = 0
            };

            // Paths resolve against the BindingContext the list assigns to this cell for its item.
            label1.SetBinding(Label.TextProperty, "Label1");
            label2.SetBinding(Label.TextProperty, "Label2String");
            label3.SetBinding(Label.TextProperty, "Label3");
            label4.SetBinding(Label.TextProperty, "Label4");
            label5.SetBinding(Label.TextProperty, "Label5");
            label6.SetBinding(Label.TextProperty, "Label6");
            // Uses CachedImage's SourceProperty, which SvgCachedImage inherits, so Icon supplies
            // the SVG source.
            statusImage.SetBinding(FFImageLoading.Forms.CachedImage.SourceProperty, "Icon");



            layout.Children.Add(label1, 0, 0);
            layout.Children.Add(label2, 1, 0);
            // Second row of column 1, under label2; its span below stretches it across columns 1
            // to 4.
            layout.Children.Add(label6, 1, 1);



            layout.Children.Add(label3, 2, 0);
            layout.Children.Add(label4, 3, 0);
            layout.Children.Add(label5, 4, 0);
            layout.Children.Add(statusImage, 5, 0);

            // Spans of 1 restate the default; the ones that matter are label1 and the icon filling
            // both rows, and label6 covering four columns.
            Grid.SetColumnSpan(label1, 1);
            Grid.SetRowSpan(label1, 2);
            Grid.SetColumnSpan(label2, 1);
            Grid.SetColumnSpan(label6, 4);

            Grid.SetColumnSpan(label3, 1);
            Grid.SetColumnSpan(label4, 1);
            Grid.SetColumnSpan(label5, 1);
            Grid.SetColumnSpan(statusImage, 1);
            Grid.SetRowSpan(statusImage, 2);


            // The counter is read before it is incremented, so the first cell built sees 0 and
            // gets #eeeeee, and the second sees 1 and gets #fafafa.
            StackLayout itemLayout = new StackLayout { Orientation = StackOrientation.Horizontal, BackgroundColor = Color.FromHex(_backGroundChanger++ % 2 != 0 ? "#fafafa" : "#eeeeee"), Margin = 2 };
            itemLayout.Children.Add(layout);
            this.View = itemLayout;
           
        }


    }
}
