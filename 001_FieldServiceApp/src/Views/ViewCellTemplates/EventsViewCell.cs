/*
 * Builds one row of an events list as a Xamarin.Forms cell, choosing phone or larger-screen sizing
 * from Device.Idiom once, at construction. Each row is a horizontal strip of a narrow dark marker,
 * five bound labels and an info icon, stacked above a shadow image that separates rows. Label text
 * comes from data binding against the cell's BindingContext, which the hosting list sets per item,
 * so nothing here reads item data directly. The two branches create the same controls but differ
 * in fonts, widths and which label variable holds which bound property.
 */
using System;
using Xamarin.Forms;
using FieldServiceApp.Helpers;
using System.Reflection;
using Xamarin.Forms.Xaml;
using ImageCircle.Forms.Plugin.Abstractions;

namespace FieldServiceApp.Views.ViewCellTemplates
{
    public class EventsViewCell : ViewCell
    {
        /// <summary>
        /// The 7-unit-wide colored bar placed first in ViewLayout; being public, it can be restyled
        /// from outside after construction.
        /// </summary>
        public StackLayout Identifier;
        public Grid DetailsGrid;
        /// <summary>
        /// Becomes the cell's View and holds ViewLayout above the separator image.
        /// </summary>
        public StackLayout MainLayout;
        public StackLayout ViewLayout;

        public EventsViewCell()
        {
            // This 5-unit top margin, together with the separator's 5-unit bottom margin, sets the
            // gap between consecutive rows.
            ViewLayout = new StackLayout() { Orientation = StackOrientation.Horizontal, BackgroundColor = Color.FromHex("#eeeeee"), HorizontalOptions = LayoutOptions.FillAndExpand, Margin = new Thickness(0, 5, 0, 0) };

            // WidthRequest 7 with Start alignment keeps the marker a thin vertical bar at the left
            // edge; it has no children, so only its background color shows.
            Identifier = new StackLayout() { Orientation = StackOrientation.Horizontal, BackgroundColor = Color.FromHex("#142846"), WidthRequest = 7, Spacing = 0, HorizontalOptions=LayoutOptions.Start};

            Label TimeFrameLabel;
            Label NameLabel;
            Label Description;
            Label Status;
            Label Assigned;
            Image MoreInfoIcon;
            Image Separator;

            // Idiom is read only here, so rotating or resizing later does not rebuild the cell
            // with the other layout.
            if (Device.Idiom == TargetIdiom.Phone)
            {
                // On phones this label shows Title (see the bindings below), with a fixed width of
                // 90 and word wrap so long titles fold onto several lines instead of pushing the
                // other columns right.
                TimeFrameLabel = new Label
                {
                    WidthRequest =90,
                    FontSize = 10,
                    TextColor = Color.FromHex("#142846"),
                    HorizontalOptions = LayoutOptions.Start,
                    VerticalOptions = LayoutOptions.Center,
                    LineBreakMode = LineBreakMode.WordWrap,
                };

                // Shows Type on phones.
                NameLabel = new Label
                {
                    WidthRequest = 175,
                    TextColor = Color.FromHex("#142846"),
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    VerticalOptions = LayoutOptions.Center,
                };

                Description = new Label
                {
                    WidthRequest = 210,
                    FontSize = 12,
                    TextColor = Color.FromHex("#757575"),
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    VerticalOptions = LayoutOptions.Center,
                };

                Status = new Label
                {
                    WidthRequest = 175,
                    TextColor = Color.FromHex("#142846"),
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    VerticalOptions = LayoutOptions.Center,
                 
                };

                // Shows Time; on phones it centres wrapped text both ways and uses size 10 to fit
                // the narrow screen.
                Assigned = new Label
                {
                    FontSize = 10,
                    TextColor = Color.FromHex("#142846"),
                    HorizontalOptions = LayoutOptions.Start,
                    VerticalOptions = LayoutOptions.Center,
                    LineBreakMode = LineBreakMode.WordWrap,
                    VerticalTextAlignment = TextAlignment.Center,
                    HorizontalTextAlignment = TextAlignment.Center,
                };

                // The resource id must exactly match the embedded resource's full name in the
                // assembly that contains ImageResourceExtension.
                MoreInfoIcon = new Image
                {
                    Source = ImageSource.FromResource("FieldServiceApp.Resources.Images.event_more_info.png", typeof(ImageResourceExtension).GetTypeInfo().Assembly),
                    WidthRequest = 45,
                    HorizontalOptions = LayoutOptions.EndAndExpand,
                    VerticalOptions = LayoutOptions.Center,
                };

                // AspectFill with FillAndExpand stretches the shadow across the row's width,
                // cropping the image where its proportions differ.
                Separator = new Image
                {
                    Source = ImageSource.FromResource("FieldServiceApp.Resources.Images.barshadow.png", typeof(ImageResourceExtension).GetTypeInfo().Assembly),
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    Aspect = Aspect.AspectFill,
                    Margin = new Thickness(0, 0, 0, 5),

                };

                // Child order sets the left-to-right column order: marker, Title, Description,
                // Type, Status, Time, icon.
                ViewLayout.Children.Add(Identifier);
                ViewLayout.Children.Add(TimeFrameLabel);
                ViewLayout.Children.Add(Description);
                ViewLayout.Children.Add(NameLabel);
                ViewLayout.Children.Add(Status);
                ViewLayout.Children.Add(Assigned);
                ViewLayout.Children.Add(MoreInfoIcon);

                // Spacing 0 keeps the separator flush under the row.
                MainLayout = new StackLayout()
                {
                    Orientation = StackOrientation.Vertical,
                    Spacing = 0,
                    Children = {ViewLayout,Separator}
                };

                // Property names are plain strings resolved at runtime against the item, so a
                // renamed or missing property leaves the label empty instead of failing to
                // compile.
                Assigned.SetBinding(Label.TextProperty, "Time");
                TimeFrameLabel.SetBinding(Label.TextProperty, "Title");
                Description.SetBinding(Label.TextProperty, "Description");
                NameLabel.SetBinding(Label.TextProperty, "Type");
                Status.SetBinding(Label.TextProperty, "Status");

                View = MainLayout;
                // Set after assignment, this margin indents the whole row, marker included, 10
                // units from the left.
                View.Margin = new Thickness(10, 0, 0, 0);
            }
            else
            {
                // On larger screens NameLabel shows Title and TimeFrameLabel shows Type, the
                // reverse of the phone branch; labels here keep default font sizes and no
                // wrapping.
                NameLabel = new Label
                {
                    WidthRequest = 175,
                    TextColor = Color.FromHex("#142846"),
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    VerticalOptions = LayoutOptions.Center,
                };

                TimeFrameLabel = new Label
                {
                    WidthRequest = 175,
                    TextColor = Color.FromHex("#142846"),
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    VerticalOptions = LayoutOptions.Center,
                };

                Description = new Label
                {
                    WidthRequest = 210,
                    FontSize = 12,
                    TextColor = Color.FromHex("#757575"),
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    VerticalOptions = LayoutOptions.Center,
                };

                Status = new Label
                {
                    WidthRequest = 175,
                    TextColor = Color.FromHex("#142846"),
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    VerticalOptions = LayoutOptions.Center,

                };

                Assigned = new Label
                {
                    TextColor = Color.FromHex("#142846"),
                    HorizontalOptions = LayoutOptions.Start,
                    VerticalOptions = LayoutOptions.Center,
                };

                // Without a WidthRequest, the icon takes its natural image width.
                MoreInfoIcon = new Image
                {
                    Source = ImageSource.FromResource("FieldServiceApp.Resources.Images.event_more_info.png", typeof(ImageResourceExtension).GetTypeInfo().Assembly),
                    HorizontalOptions = LayoutOptions.EndAndExpand,
                    VerticalOptions = LayoutOptions.Center,
                };
                Separator = new Image
                {
                    Source = ImageSource.FromResource("FieldServiceApp.Resources.Images.barshadow.png", typeof(ImageResourceExtension).GetTypeInfo().Assembly),
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    Aspect = Aspect.AspectFill,
                    Margin = new Thickness(0, 0, 0, 5),

                };
                // The variables are added in a different order than on phones, but with the
                // swapped bindings below the visible columns still read Title, Description, Type,
                // Status, Time.
                ViewLayout.Children.Add(Identifier);
                ViewLayout.Children.Add(NameLabel);
                ViewLayout.Children.Add(Description);
                ViewLayout.Children.Add(TimeFrameLabel);
                ViewLayout.Children.Add(Status);
                ViewLayout.Children.Add(Assigned);
                ViewLayout.Children.Add(MoreInfoIcon);

                MainLayout = new StackLayout()
                {
                    Orientation = StackOrientation.Vertical,
                    Spacing = 0,
                    Children = { ViewLayout, Separator }
                };
                // Swapped relative to the phone bindings; changing either set alone would reorder
                // the visible columns on one idiom only.
                NameLabel.SetBinding(Label.TextProperty, "Title");
                Description.SetBinding(Label.TextProperty, "Description");
                TimeFrameLabel.SetBinding(Label.TextProperty, "Type");
                Status.SetBinding(Label.TextProperty, "Status");
                Assigned.SetBinding(Label.TextProperty, "Time");

                View = MainLayout;
                View.Margin = new Thickness(10, 0, 0, 0);
            }
        }
    }
}
