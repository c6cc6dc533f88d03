using System;
using FieldServiceApp.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ImageButton = FieldServiceApp.Controls.ImageButton;

namespace FieldServiceApp.Views.Incidents
{
    public partial class IncidentDetailsCustomerSurvey : ContentView
    {
        static readonly Color AccentColor = Color.FromHex("#142846");
        static readonly Color QuestionTextColor = Color.FromHex("#757575");
        static readonly Color LightRowColor = Color.FromHex("#FAFAFA");
        static readonly Color DarkRowColor = Color.FromHex("#EEEEEE");

        Label Qone, Qtwo, Qtr, Qfour;
        Image Aaa, Aab, Aac, Aad, Aae, Bba, Bbb, Bbc, Bbd, Bbe, Cca, Ccb, Ccc, Ccd, Cce, Dda, Ddb, Ddc, Ddd, Dde;

        private void InitializeComponent()
        {
            var headerLabel = new Label
            {
                Margin = new Thickness(15, 0, 0, 0),
                FontSize = 16,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                Text = "CUSTOMER SURVEY",
                TextColor = Color.White,
                VerticalOptions = LayoutOptions.Center
            };

            var closeButton = CreateActionButton("Close");
            closeButton.Margin = new Thickness(0, 0, 10, 0);
            closeButton.VerticalOptions = LayoutOptions.Center;
            closeButton.ButtonTapped += HomeTabbed;

            var header = new StackLayout
            {
                BackgroundColor = Color.Red,
                HeightRequest = 60,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                MinimumHeightRequest = 60,
                Orientation = StackOrientation.Horizontal
            };
            header.Children.Add(headerLabel);
            header.Children.Add(closeButton);

            var surveyGrid = new Grid
            {
                Padding = new Thickness(0),
                ColumnSpacing = 0,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                RowSpacing = 0,
                VerticalOptions = LayoutOptions.Start
            };
            surveyGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(3, GridUnitType.Star) });
            for (int i = 0; i < 5; i++)
            {
                surveyGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            }
            for (int i = 0; i < 4; i++)
            {
                surveyGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            }

            Qone = CreateQuestionLabel("How satisfied were you with the job?");
            Aaa = CreateSurveyImage("FieldServiceApp.Resources.Images.survey0.png", Aa);
            Aab = CreateSurveyImage("FieldServiceApp.Resources.Images.survey1.png", Ab);
            Aac = CreateSurveyImage("FieldServiceApp.Resources.Images.survey2.png", Ac);
            Aad = CreateSurveyImage("FieldServiceApp.Resources.Images.survey3.png", Ad);
            Aae = CreateSurveyImage("FieldServiceApp.Resources.Images.survey4.png", Ae);
            AddQuestionRow(surveyGrid, 0, LightRowColor, Qone, Aaa, Aab, Aac, Aad, Aae);

            Qtwo = CreateQuestionLabel("Would you recommend FieldServiceApp?");
            Bba = CreateSurveyImage("FieldServiceApp.Resources.Images.survey0.png", Ba);
            Bbb = CreateSurveyImage("FieldServiceApp.Resources.Images.survey1.png", Bb);
            Bbc = CreateSurveyImage("FieldServiceApp.Resources.Images.survey2.png", Bc);
            Bbd = CreateSurveyImage("FieldServiceApp.Resources.Images.survey3.png", Bd);
            Bbe = CreateSurveyImage("FieldServiceApp.Resources.Images.survey4.png", Be);
            AddQuestionRow(surveyGrid, 1, DarkRowColor, Qtwo, Bba, Bbb, Bbc, Bbd, Bbe);

            Qtr = CreateQuestionLabel("Were you happy with your FieldServiceApp representative?");
            Cca = CreateSurveyImage("FieldServiceApp.Resources.Images.survey0.png", Ca);
            Ccb = CreateSurveyImage("FieldServiceApp.Resources.Images.survey1.png", Cb);
            Ccc = CreateSurveyImage("FieldServiceApp.Resources.Images.survey2.png", Cc);
            Ccd = CreateSurveyImage("FieldServiceApp.Resources.Images.survey3.png", Cd);
            Cce = CreateSurveyImage("FieldServiceApp.Resources.Images.survey4.png", Ce);
            AddQuestionRow(surveyGrid, 2, LightRowColor, Qtr, Cca, Ccb, Ccc, Ccd, Cce);

            Qfour = CreateQuestionLabel("How satisfied were you with the turnaround time of the job?");
            Dda = CreateSurveyImage("FieldServiceApp.Resources.Images.survey0.png", Da);
            Ddb = CreateSurveyImage("FieldServiceApp.Resources.Images.survey1.png", Db);
            Ddc = CreateSurveyImage("FieldServiceApp.Resources.Images.survey2.png", Dc);
            Ddd = CreateSurveyImage("FieldServiceApp.Resources.Images.survey3.png", Dd);
            Dde = CreateSurveyImage("FieldServiceApp.Resources.Images.survey4.png", De);
            AddQuestionRow(surveyGrid, 3, DarkRowColor, Qfour, Dda, Ddb, Ddc, Ddd, Dde);

            var submitButton = CreateActionButton("Submit");
            submitButton.Margin = new Thickness(0, 30);
            submitButton.HorizontalOptions = LayoutOptions.Center;
            submitButton.ButtonTapped += DoneTabbed;

            var scrollContent = new StackLayout
            {
                Padding = new Thickness(0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Spacing = 0,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            scrollContent.Children.Add(surveyGrid);
            scrollContent.Children.Add(submitButton);

            var scrollView = new ScrollView
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Content = scrollContent
            };

            var rootLayout = new StackLayout
            {
                Padding = new Thickness(0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Spacing = 0,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            rootLayout.Children.Add(header);
            rootLayout.Children.Add(scrollView);

            Content = rootLayout;
        }

        static ImageSource ImageFromResource(string resourcePath)
        {
            var extension = new ImageResourceExtension { Source = resourcePath };
            return (ImageSource)extension.ProvideValue(null);
        }

        static ImageButton CreateActionButton(string text)
        {
            var button = new ImageButton
            {
                BorderColor = AccentColor,
                HeightRequest = 45,
                ImageSource = ImageFromResource("FieldServiceApp.Resources.Images.accept.png"),
                Orientation = StackOrientation.Horizontal,
                WidthRequest = 135
            };
            button.SetValue(ImageButton.BorderWidthProperty, new Thickness(1));
            button.SetValue(ImageButton.CornerRadiusProperty, 22f);
            button.SetValue(ImageButton.ImageHeightProperty, 30d);
            button.SetValue(ImageButton.ImageWidthProperty, 30d);
            button.SetValue(ImageButton.TextProperty, text);
            button.SetValue(ImageButton.TextColorProperty, AccentColor);
            return button;
        }

        static Label CreateQuestionLabel(string text)
        {
            return new Label
            {
                Margin = new Thickness(10, 10, 10, 5),
                FontSize = 20,
                Text = text,
                TextColor = QuestionTextColor,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
        }

        static Image CreateSurveyImage(string resourcePath, EventHandler tapped)
        {
            var image = new Image
            {
                Margin = new Thickness(10),
                HeightRequest = 20,
                WidthRequest = 20,
                Source = ImageFromResource(resourcePath)
            };
            var tap = new TapGestureRecognizer();
            tap.Tapped += tapped;
            image.GestureRecognizers.Add(tap);
            return image;
        }

        static void AddQuestionRow(Grid grid, int row, Color background, Label question, params Image[] images)
        {
            var backgroundLayout = new StackLayout { BackgroundColor = background };
            Grid.SetRow(backgroundLayout, row);
            Grid.SetColumn(backgroundLayout, 0);
            Grid.SetColumnSpan(backgroundLayout, 6);
            grid.Children.Add(backgroundLayout);

            Grid.SetRow(question, row);
            Grid.SetColumn(question, 0);
            grid.Children.Add(question);

            for (int i = 0; i < images.Length; i++)
            {
                Grid.SetRow(images[i], row);
                Grid.SetColumn(images[i], i + 1);
                grid.Children.Add(images[i]);
            }
        }
    }
}
