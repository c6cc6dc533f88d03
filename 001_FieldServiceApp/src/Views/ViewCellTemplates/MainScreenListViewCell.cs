using Xamarin.Forms;

namespace FieldServiceApp.Views.ViewCellTemplates
{
    public class MainScreenListViewCell : ViewCell
    {
        static int _backGroundChanger = 0;
        public MainScreenListViewCell()
        {
           
            var PaymentTermsLabel = new Label
            {
                TextColor = Color.FromHex("#0059ad"),
                FontSize = Device.Idiom == TargetIdiom.Phone ? 9: Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
          
            var salesAmountLabel = new Label
            {
                TextColor = Color.FromHex("#757575"),
                FontSize = Device.Idiom == TargetIdiom.Phone ? 9: Device.GetNamedSize(NamedSize.Small, typeof(Label))
            };

            var stageLabel = new Label
            {
                TextColor = Color.FromHex("#757575"),
                FontSize = Device.Idiom == TargetIdiom.Phone ? 9: Device.GetNamedSize(NamedSize.Small, typeof(Label))
            };

            var opportunityDateLabel = new Label
            {
                TextColor = Color.FromHex("#757575"),
                FontSize = Device.Idiom == TargetIdiom.Phone ? 9: Device.GetNamedSize(NamedSize.Small, typeof(Label)) ,
                IsVisible = Device.Idiom == TargetIdiom.Phone ? false : true
            };

            var prMgrLabel = new Label
            {
                TextColor = Color.FromHex("#757575"),
                FontSize = Device.Idiom == TargetIdiom.Phone ? 9: Device.GetNamedSize(NamedSize.Small, typeof(Label))
            };

            var caLabel = new Label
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

            PaymentTermsLabel.SetBinding(Label.TextProperty, "Label1");
            salesAmountLabel.SetBinding(Label.TextProperty, "Label2String");
            opportunityDateLabel.SetBinding(Label.TextProperty, "Label3");
            prMgrLabel.SetBinding(Label.TextProperty, "Label4");
            caLabel.SetBinding(Label.TextProperty, "Label5");
            stageLabel.SetBinding(Label.TextProperty, "Label6");
            statusImage.SetBinding(FFImageLoading.Forms.CachedImage.SourceProperty, "Icon");



            layout.Children.Add(PaymentTermsLabel, 0, 0);
            layout.Children.Add(salesAmountLabel, 1, 0);
            layout.Children.Add(stageLabel, 1, 1);



            layout.Children.Add(opportunityDateLabel, 2, 0);
            layout.Children.Add(prMgrLabel, 3, 0);
            layout.Children.Add(caLabel, 4, 0);
            layout.Children.Add(statusImage, 5, 0);

            Grid.SetColumnSpan(PaymentTermsLabel, 1);
            Grid.SetRowSpan(PaymentTermsLabel, 2);
            Grid.SetColumnSpan(salesAmountLabel, 1);
            Grid.SetColumnSpan(stageLabel, 4);

            Grid.SetColumnSpan(opportunityDateLabel, 1);
            Grid.SetColumnSpan(prMgrLabel, 1);
            Grid.SetColumnSpan(caLabel, 1);
            Grid.SetColumnSpan(statusImage, 1);
            Grid.SetRowSpan(statusImage, 2);


            StackLayout itemClass = new StackLayout { Orientation = StackOrientation.Horizontal, BackgroundColor = Color.FromHex(_backGroundChanger++ % 2 != 0 ? "#fafafa" : "#eeeeee"), Margin = 2 };
            itemClass.Children.Add(layout);
            this.View = itemClass;
           
        }


    }
}
