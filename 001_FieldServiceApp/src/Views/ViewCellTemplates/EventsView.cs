/*
 * Builds one list row that shows an event as a grid with three columns: caption labels, bound
 * values and a forward arrow. Every label gets its text through a binding path, including the
 * captions (Header, Label1 to Label5), so the row stays blank until the cell's binding context
 * supplies an item with those property names. A static counter shared by all instances picks each
 * row's background when its constructor runs, so rows alternate shades in construction order. All
 * building happens in the constructor, and the controls are public fields so other code can reach
 * them.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

using Xamarin.Forms;

namespace FieldServiceApp.Views.ViewCellTemplates
{
    public class EventsView : ViewCell
    {
        /// <summary>
        /// Static, so one count spans every EventsView created. The constructor reads it once when
        /// choosing the background and then increments it. Starting at 1, the first cell gets
        /// #fafafa, the second #eeeeee and the third #fafafa again. Because it is public, any
        /// change from outside shifts the pattern for cells built afterwards.
        /// </summary>
        public static int BackGroundChanger = 1;

        /// <summary>
        /// Caption labels: bold, grey and bound to caption properties of the item rather than given
        /// fixed text.
        /// </summary>
        public Label LblHeader;
        public Label LblTitle;
        public Label LblDescription;
        public Label LblDate;
        public Label LblLocation;
        public Label LblType;

        /// <summary>
        /// Value labels: regular weight in a darker colour, bound to the event's data properties.
        /// </summary>
        public Label BindingTitle;
        public Label BindingDescription;
        public Label BindingDate;
        public Label BindingLocation;
        public Label BindingType;

        /// <summary>
        /// MainGrid holds the captions, values and arrow. Stack wraps it and becomes the cell's
        /// View.
        /// </summary>
        public Grid MainGrid;
        public StackLayout Stack;
        public StackLayout Identifier;

        public EventsView()
        {
            // Header is the only underlined label. It sits alone in row 0 of the middle column,
            // above the caption and value pairs.
            LblHeader = new Label
            {
                FontAttributes = FontAttributes.Bold,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.Start,
                TextColor = Color.FromHex("#757575"),
                FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label)),
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Start,
                LineBreakMode = LineBreakMode.TailTruncation,
                TextDecorations = TextDecorations.Underline
            };

            LblTitle = new Label
            {
                FontAttributes = FontAttributes.Bold,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.Start,
                TextColor = Color.FromHex("#757575"),
                FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label)),
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Start,
                LineBreakMode = LineBreakMode.TailTruncation
            };

            LblDescription = new Label
            {
                FontAttributes = FontAttributes.Bold,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.Start,
                TextColor = Color.FromHex("#757575"),
                FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label)),
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Start,
                LineBreakMode = LineBreakMode.TailTruncation,
                Margin = new Thickness(1, 1, 1, 1)
            };

            LblLocation = new Label
            {
                FontAttributes = FontAttributes.Bold,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                TextColor = Color.FromHex("#757575"),
                FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label)),
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center,
                LineBreakMode = LineBreakMode.TailTruncation,
            };

            LblType = new Label
            {
                FontAttributes = FontAttributes.Bold,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                TextColor = Color.FromHex("#757575"),
                FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label)),
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center,
                LineBreakMode = LineBreakMode.TailTruncation
            };

            // The top margin of -2 pulls the date caption two units up toward the row above.
            // BindingDate uses the same margin, so the caption and value stay level.
            LblDate = new Label
            {
                FontAttributes = FontAttributes.Bold,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.Center,
                TextColor = Color.FromHex("#757575"),
                FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label)),
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center,
                LineBreakMode = LineBreakMode.TailTruncation,
                Margin = new Thickness(1, -2, 1, 1)
            };

            // All value labels share one colour and the micro font size. TailTruncation keeps long
            // text on one line and cuts it off at the end.
            BindingTitle = new Label
            {
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.Start,
                TextColor = Color.FromHex("#142846"),
                FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label)),
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Start,
                LineBreakMode = LineBreakMode.TailTruncation,
                Margin = new Thickness(1, 1, 1, 1)
            };

            BindingDescription = new Label
            {
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.Start,
                TextColor = Color.FromHex("#142846"),
                FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label)),
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Start,
                LineBreakMode = LineBreakMode.TailTruncation,
                Margin = new Thickness(1, 1, 1, 1)
            };

            BindingDate = new Label
            {
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.Center,
                TextColor = Color.FromHex("#142846"),
                FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label)),
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center,
                LineBreakMode = LineBreakMode.TailTruncation,
                Margin = new Thickness(1, -2, 1, 1)
            };

            BindingLocation = new Label
            {
                HorizontalOptions = LayoutOptions.StartAndExpand,
                TextColor = Color.FromHex("#142846"),
                FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label)),
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center,
                LineBreakMode = LineBreakMode.TailTruncation,
            };

            BindingType = new Label
            {
                HorizontalOptions = LayoutOptions.StartAndExpand,
                TextColor = Color.FromHex("#142846"),
                FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label)),
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center,
                LineBreakMode = LineBreakMode.TailTruncation
            };
            
            // FromResource looks up the embedded resource by its manifest name. The
            // ImageResourceExtension type is used only to find the assembly that holds the image,
            // so the image must be embedded in that same assembly under exactly this name.
            Image img = new Image
            {
                HorizontalOptions = LayoutOptions.EndAndExpand,
                VerticalOptions = LayoutOptions.Center,
                Source = ImageSource.FromResource("FieldServiceApp.Resources.Images.forward_arrow.png",
                typeof(Helpers.ImageResourceExtension).GetTypeInfo().Assembly)
            };


            // The three star columns each take a third of the width. Rows 0 and 2 size to their
            // content, and the star rows share the remaining height equally.
            MainGrid = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition { Height=GridLength.Auto},
                    new RowDefinition { Height=new GridLength(1, GridUnitType.Star)},
                    new RowDefinition { Height=GridLength.Auto},
                    new RowDefinition { Height=new GridLength(1, GridUnitType.Star)},
                    new RowDefinition { Height=new GridLength(1, GridUnitType.Star)}
                },

                ColumnDefinitions =
                {
                    new ColumnDefinition{Width = new GridLength(1,GridUnitType.Star) },
                    new ColumnDefinition{Width = new GridLength(1,GridUnitType.Star) },
                    new ColumnDefinition{Width = new GridLength(1,GridUnitType.Star) }
                },
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(5, 5, 5, 5) 
            };

            // Binding paths resolve against the cell's BindingContext, which reaches its View
            // tree. The paths must match the item's property names exactly, or the label shows
            // nothing.
            LblHeader.SetBinding(Label.TextProperty, "Header");
            LblTitle.SetBinding(Label.TextProperty, "Label1");
            LblDescription.SetBinding(Label.TextProperty, "Label2");
            LblLocation.SetBinding(Label.TextProperty, "Label3");
            LblType.SetBinding(Label.TextProperty, "Label4");
            LblDate.SetBinding(Label.TextProperty, "Label5");

            // These bindings set no converter or string format, so each value reaches Text without
            // explicit formatting.
            BindingTitle.SetBinding(Label.TextProperty, "Title");
            BindingDescription.SetBinding(Label.TextProperty, "Description");
            BindingLocation.SetBinding(Label.TextProperty, "Location");
            BindingType.SetBinding(Label.TextProperty, "Type");
            BindingDate.SetBinding(Label.TextProperty, "Date");
            

            // The background depends on the parity of the counter. For example, a value of 4 gives
            // 4 % 2 == 0, so the row gets #eeeeee, while 5 gives #fafafa.
            Stack = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.FromHex(BackGroundChanger % 2 == 0 ? "#eeeeee" : "#fafafa"),
                Orientation = StackOrientation.Horizontal
            };

            // The increment comes after the read so the next cell gets the opposite shade. If it
            // were done before the read, the first cell would start on #eeeeee.
            BackGroundChanger += 1;

            // Children.Add takes the column and then the row. The header goes in column 1, row 0,
            // and the captions fill column 0 from row 1 downward.
            MainGrid.Children.Add(LblHeader,1,0);
            MainGrid.Children.Add(LblTitle,0,1);
            MainGrid.Children.Add(LblDescription,0,2);
            MainGrid.Children.Add(LblLocation,0,3);
            MainGrid.Children.Add(LblType,0,4);
            MainGrid.Children.Add(LblDate, 0,5);

            // Each value uses the same row as its caption, one column to the right, so every pair
            // reads side by side.
            MainGrid.Children.Add(BindingTitle,1,1);
            MainGrid.Children.Add(BindingDescription,1,2);
            MainGrid.Children.Add(BindingLocation,1,3);
            MainGrid.Children.Add(BindingType,1,4);
            MainGrid.Children.Add(BindingDate, 1,5);
            // The arrow goes in column 2 beside the description row, and EndAndExpand pushes it to
            // the right edge of that column.
            MainGrid.Children.Add(img,2,2);

            // This margin sits outside the grid's own padding, so content is inset 7 units from
            // each side and 10 from the top and bottom of the stack.
            MainGrid.Margin = new Thickness(2, 5, 2, 5);

            Stack.Children.Add(MainGrid);
            View = Stack;
            // View is already Stack at this point, so this margin leaves a gap of one unit above
            // and below each row.
            View.Margin = new Thickness(0, 1, 0, 1);
        }
    }
}
