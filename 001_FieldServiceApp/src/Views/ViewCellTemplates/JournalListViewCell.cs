/*
 * Builds one row of a journal list: four bound labels side by side in a one-row grid, inside a
 * horizontal stack whose background alternates between two grays. The alternation comes from a
 * static counter shared by every instance, so a row's shade depends on how many cells of this type
 * have been created so far, not on the item's position in the list.
 */
using Xamarin.Forms;

namespace FieldServiceApp.Views.ViewCellTemplates
{
    public class JournalListViewCell : ViewCell
    {
        #region Fields

        /// <summary>
        /// Incremented once per constructor call across all instances; past int.MaxValue it wraps
        /// to negative in the default unchecked context, and since -1 % 2 is -1, odd values still
        /// pick the lighter shade.
        /// </summary>
        static int _backGroundChanger;

        #endregion
        #region Constructors

        public JournalListViewCell()
        {
            // Phones get a fixed size 9; other idioms use the platform's Micro named size. The
            // other three labels repeat this rule.
            var journalType = new Label
            {
                TextColor = Color.FromHex("#757575"),
                FontSize = Device.Idiom == TargetIdiom.Phone ? 9 : Device.GetNamedSize(NamedSize.Micro, typeof(Label)),
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            var createdDateTime = new Label
            {
                TextColor = Color.FromHex("#757575"),
                FontSize = Device.Idiom == TargetIdiom.Phone ? 9 : Device.GetNamedSize(NamedSize.Micro, typeof(Label)),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                LineBreakMode = LineBreakMode.TailTruncation,
            };

            var createdBy = new Label
            {
                TextColor = Color.FromHex("#757575"),
                FontSize = Device.Idiom == TargetIdiom.Phone ? 9 : Device.GetNamedSize(NamedSize.Micro, typeof(Label)),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                LineBreakMode = LineBreakMode.TailTruncation
            };

            var details = new Label
            {
                TextColor = Color.FromHex("#0059ad"),
                FontSize = Device.Idiom == TargetIdiom.Phone ? 9 : Device.GetNamedSize(NamedSize.Micro, typeof(Label)),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                LineBreakMode = LineBreakMode.TailTruncation
            };

            // Star widths 1.5:1:1:4 split 7.5 parts, so a 750-unit-wide grid gives columns of 150,
            // 100, 100 and 400, leaving details more than half the row.
            var grid = new Grid
            {
                ColumnDefinitions ={
                    new ColumnDefinition{Width = new GridLength(1.5, GridUnitType.Star)},new ColumnDefinition{Width = new GridLength(1, GridUnitType.Star)},
                    new ColumnDefinition{Width = new GridLength(1, GridUnitType.Star)},
                     new ColumnDefinition{Width = new GridLength(4, GridUnitType.Star)},
                },
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                RowDefinitions =
                {
                    new RowDefinition{ Height= new GridLength(1,GridUnitType.Star)}
                },
                Padding = new Thickness(10, 5, 5, 5)
            };

            // Names resolve at runtime against the BindingContext; CreatedDateTimeString is shown
            // exactly as supplied, with no formatting here.
            journalType.SetBinding(Label.TextProperty, "JournalTypeName");
            createdDateTime.SetBinding(Label.TextProperty, "CreatedDateTimeString");
            createdBy.SetBinding(Label.TextProperty, "CreatedBy");
            details.SetBinding(Label.TextProperty, "Details");

            var cell = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                BackgroundColor = Color.FromHex(_backGroundChanger++ % 2 != 0 ? "#fafafa" : "#eeeeee")
            };

            // A span of 1 is already the Grid default, so these calls keep each label in a single
            // column.
            Grid.SetColumnSpan(journalType, 1);
            Grid.SetColumnSpan(createdDateTime, 1);
            Grid.SetColumnSpan(createdBy, 1);
            Grid.SetColumnSpan(details, 1);


            // Arguments are view, column, row; all four sit in row 0, left to right in the column
            // order defined above.
            grid.Children.Add(journalType, 0, 0);
            grid.Children.Add(createdDateTime, 1, 0);
            grid.Children.Add(createdBy, 2, 0);
            grid.Children.Add(details, 3, 0);
            grid.Margin = new Thickness(2);
            cell.Children.Add(grid);
            View = cell;
        }



        #endregion
    }
}
