/*
 * Builds one row of a customer list as a three-column grid. The wide left column stacks LastName
 * over FullName, the middle column holds FirstName, and the right column stacks Department over
 * Phone in grey. Every label is bound by property name to the row's data object and truncates at
 * the tail. Labels use size 9 on tablets and the platform's Small size elsewhere. A static
 * counter, separate from the asset cell's, alternates the background by construction order.
 */
using Xamarin.Forms;

namespace FieldServiceApp.Views.ViewCellTemplates
{
    public class CustomerListViewCells : ViewCell
    {
        /// <summary>
        /// A per-type static counter, read and incremented once per construction. Even values give
        /// "#eeeeee" and odd values "#fafafa", so the first customer cell created is the darker
        /// grey. The shade is set only here, so a reused cell keeps it whatever item it later
        /// shows.
        /// </summary>
        static int _backGroundChanger;

        public CustomerListViewCells()
        {
            var lastNameLbl = new Label
            {
                TextColor = Color.FromHex("#0059ad"),
                FontSize = Device.Idiom == TargetIdiom.Tablet ? 9 : Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                LineBreakMode = LineBreakMode.TailTruncation,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Start
            };

            var fullNameLbl = new Label
            {
                TextColor = Color.FromHex("#0059ad"),
                FontSize = Device.Idiom == TargetIdiom.Tablet ? 9 : Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                LineBreakMode = LineBreakMode.TailTruncation,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Start
            };

            // The only label placed straight into the grid rather than inside a stack, so it
            // centres itself vertically to line up with the two-line stacks beside it.
            var firstNameLbl = new Label
            {
                TextColor = Color.FromHex("#0059ad"),
                FontSize = Device.Idiom == TargetIdiom.Tablet ? 9 : Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                LineBreakMode = LineBreakMode.TailTruncation,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center
            };

            var deptLbl = new Label
            {
                TextColor = Color.FromHex("#757575"),
                FontSize = Device.Idiom == TargetIdiom.Tablet ? 9 : Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                LineBreakMode = LineBreakMode.TailTruncation,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center
            };

            var phoneLbl = new Label
            {
                TextColor = Color.FromHex("#757575"),
                FontSize = Device.Idiom == TargetIdiom.Tablet ? 9 : Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                LineBreakMode = LineBreakMode.TailTruncation,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center
            };

            // StackLayout arranges its children top to bottom by default, giving the left column
            // two lines: last name above full name.
            var fullnameStackLayout = new StackLayout
            {
                Children =
                {
                    lastNameLbl,
                    fullNameLbl
                },
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };


            var phoneStackLayout = new StackLayout
            {
                Children =
                {
                    deptLbl,
                    phoneLbl
                },
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };

            // Binding names are strings checked only at run time. Department and Phone feed the
            // grey labels, and the other three feed the blue ones.
            lastNameLbl.SetBinding(Label.TextProperty, "LastName");
            firstNameLbl.SetBinding(Label.TextProperty, "FirstName");
            deptLbl.SetBinding(Label.TextProperty, "Department");
            fullNameLbl.SetBinding(Label.TextProperty, "FullName");
            phoneLbl.SetBinding(Label.TextProperty, "Phone");

            // The Auto row lets the row grow to fit the two-line stacks. The 2:1:1 stars give the
            // name column half the width and the other two a quarter each; for example, 400 units
            // after padding split as 200, 100, 100.
            var gridLayout = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition {Height = GridLength.Auto}
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition {Width = new GridLength(2, GridUnitType.Star)},
                    new ColumnDefinition {Width = new GridLength(1, GridUnitType.Star)},
                    new ColumnDefinition {Width = new GridLength(1, GridUnitType.Star)}
                },
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(5),
                BackgroundColor =
                    Color.FromHex((_backGroundChanger++)%2 != 0 ? "#fafafa" : "#eeeeee")
            };

            gridLayout.Children.Add(fullnameStackLayout, 0, 0);
            gridLayout.Children.Add(firstNameLbl, 1, 0);
            gridLayout.Children.Add(phoneStackLayout, 2, 0);

            // The margin adds 2 units outside the grid's coloured background, on top of the 5-unit
            // padding inside it, which leaves a thin gap between neighbouring rows' stripes.
            gridLayout.Margin = new Thickness(2);

            View = gridLayout;
        }
    }
}
