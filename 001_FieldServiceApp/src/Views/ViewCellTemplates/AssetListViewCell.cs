/*
 * Builds one row of an asset list as a single-row grid of four labels. Each label is bound by
 * property name to the row's data object, and they appear left to right as FriendlyName,
 * ConfigurationItemTypeName, Barcode and AssetTag. The row's background is picked once, in the
 * constructor, from a static counter, so successive cells alternate between two greys. The shade
 * follows the order in which cells are created, not the item's position, and it does not change
 * when the cell is rebound.
 */
using Xamarin.Forms;

namespace FieldServiceApp.Views.ViewCellTemplates
{
    public class AssetListViewCell : ViewCell
    {
        /// <summary>
        /// Shared by every instance of this cell type and never reset; each constructor reads it
        /// and then increments it. For the first cell, 0 is even, so it gets "#eeeeee" and the
        /// counter becomes 1; for the second cell, 1 is odd, so it gets "#fafafa".
        /// </summary>
        static int _backGroundChanger;

        public AssetListViewCell()
        {
            var configurationItemTypeNameLbl = new Label
            {
                TextColor = Color.FromHex("#0059ad"),
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                LineBreakMode = LineBreakMode.TailTruncation,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };

            // Unlike the other three labels, this one sets no LineBreakMode, so it keeps the Label
            // default of word wrapping: a long name can run over several lines instead of ending
            // in an ellipsis.
            var friendlyNameLbl = new Label
            {
                TextColor = Color.FromHex("#0059ad"),
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };

            var barCodeLbl = new Label
            {
                TextColor = Color.FromHex("#0059ad"),
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                LineBreakMode = LineBreakMode.TailTruncation,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };

            var assetTagLbl = new Label
            {
                TextColor = Color.FromHex("#0059ad"),
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                LineBreakMode = LineBreakMode.TailTruncation,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };

            // Widths of 1.5:1:1:1 total 4.5 stars, so the first column gets a third of the space
            // and each of the others two ninths. With 450 units left after the 10 left and 5 right
            // padding, that splits as 150, 100, 100, 100.
            var gridLayout = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition {Height = new GridLength(1, GridUnitType.Star)}
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition {Width = new GridLength(1.5, GridUnitType.Star)},
                    new ColumnDefinition {Width = new GridLength(1, GridUnitType.Star)},
                    new ColumnDefinition {Width = new GridLength(1, GridUnitType.Star)},
                    new ColumnDefinition {Width = new GridLength(1, GridUnitType.Star)}
                },
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(10, 5, 5, 5),
                BackgroundColor = Color.FromHex((_backGroundChanger++)%2 != 0 ? "#fafafa" : "#eeeeee"),
                HeightRequest = 80,
                MinimumHeightRequest = 80
            };

            // Paths are plain strings resolved against the BindingContext at run time, so the
            // compiler does not catch a renamed model property; the affected label is simply left
            // blank.
            friendlyNameLbl.SetBinding(Label.TextProperty, "FriendlyName");
            configurationItemTypeNameLbl.SetBinding(Label.TextProperty, "ConfigurationItemTypeName");
            barCodeLbl.SetBinding(Label.TextProperty, "Barcode");
            assetTagLbl.SetBinding(Label.TextProperty, "AssetTag");


            Grid.SetColumnSpan(friendlyNameLbl, 1);
            Grid.SetColumnSpan(configurationItemTypeNameLbl, 1);
            Grid.SetColumnSpan(barCodeLbl, 1);
            Grid.SetColumnSpan(assetTagLbl, 1);


            // Children.Add takes the column first and then the row, which is why FriendlyName
            // lands in the wide first column even though its label was declared second.
            gridLayout.Children.Add(friendlyNameLbl, 0, 0);
            gridLayout.Children.Add(configurationItemTypeNameLbl, 1, 0);
            gridLayout.Children.Add(barCodeLbl, 2, 0);
            gridLayout.Children.Add(assetTagLbl, 3, 0);

            View = gridLayout;
        }
    }
}
