/*
 * Builds the customer survey view in code: a red header with a Close button, then a scrollable
 * area holding a grid of four questions and a Submit button. Each question row shows its text
 * beside five rating images, survey0 to survey4, and each image is wired to its own handler named
 * by question and rating number. Shared helpers create the buttons, labels and images with common
 * styling, and AddQuestionRow places each row's pieces in the grid.
 */
using System;
using FieldServiceApp.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ImageButton = FieldServiceApp.Controls.ImageButton;

namespace FieldServiceApp.Views.Incidents
{
    public partial class IncidentDetailsCustomerSurvey : ContentView
    {
        /// <summary>
        /// The accent colour is used for both the border and the text of the action buttons.
        /// </summary>
        static readonly Color AccentColor = Color.FromHex("#142846");
        static readonly Color QuestionTextColor = Color.FromHex("#757575");
        /// <summary>
        /// Light and dark row colours alternate down the grid: rows 0 and 2 are light, rows 1 and 3
        /// are dark.
        /// </summary>
        static readonly Color LightRowColor = Color.FromHex("#FAFAFA");
        static readonly Color DarkRowColor = Color.FromHex("#EEEEEE");

        /// <summary>
        /// Question labels and rating images are kept as fields, unlike the header and buttons, so
        /// they stay reachable after InitializeComponent returns.
        /// </summary>
        Label Question1Label, Question2Label, Question3Label, Question4Label;
        Image Question1Rating1Image, Question1Rating2Image, Question1Rating3Image, Question1Rating4Image, Question1Rating5Image, Question2Rating1Image, Question2Rating2Image, Question2Rating3Image, Question2Rating4Image, Question2Rating5Image, Question3Rating1Image, Question3Rating2Image, Question3Rating3Image, Question3Rating4Image, Question3Rating5Image, Question4Rating1Image, Question4Rating2Image, Question4Rating3Image, Question4Rating4Image, Question4Rating5Image;

        /// <summary>
        /// The grid has one 3-star question column and five 1-star rating columns, so on a
        /// 400-unit-wide view the question gets 150 units and each rating image gets 50.
        /// </summary>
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
            closeButton.ButtonTapped += HomeTapped;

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

            Question1Label = CreateQuestionLabel("How satisfied were you with the job?");
            Question1Rating1Image = CreateSurveyImage("FieldServiceApp.Resources.Images.survey0.png", Question1Rating1Tapped);
            Question1Rating2Image = CreateSurveyImage("FieldServiceApp.Resources.Images.survey1.png", Question1Rating2Tapped);
            Question1Rating3Image = CreateSurveyImage("FieldServiceApp.Resources.Images.survey2.png", Question1Rating3Tapped);
            Question1Rating4Image = CreateSurveyImage("FieldServiceApp.Resources.Images.survey3.png", Question1Rating4Tapped);
            Question1Rating5Image = CreateSurveyImage("FieldServiceApp.Resources.Images.survey4.png", Question1Rating5Tapped);
            AddQuestionRow(surveyGrid, 0, LightRowColor, Question1Label, Question1Rating1Image, Question1Rating2Image, Question1Rating3Image, Question1Rating4Image, Question1Rating5Image);

            Question2Label = CreateQuestionLabel("Would you recommend FieldServiceApp?");
            Question2Rating1Image = CreateSurveyImage("FieldServiceApp.Resources.Images.survey0.png", Question2Rating1Tapped);
            Question2Rating2Image = CreateSurveyImage("FieldServiceApp.Resources.Images.survey1.png", Question2Rating2Tapped);
            Question2Rating3Image = CreateSurveyImage("FieldServiceApp.Resources.Images.survey2.png", Question2Rating3Tapped);
            Question2Rating4Image = CreateSurveyImage("FieldServiceApp.Resources.Images.survey3.png", Question2Rating4Tapped);
            Question2Rating5Image = CreateSurveyImage("FieldServiceApp.Resources.Images.survey4.png", Question2Rating5Tapped);
            AddQuestionRow(surveyGrid, 1, DarkRowColor, Question2Label, Question2Rating1Image, Question2Rating2Image, Question2Rating3Image, Question2Rating4Image, Question2Rating5Image);

            Question3Label = CreateQuestionLabel("Were you happy with your FieldServiceApp representative?");
            Question3Rating1Image = CreateSurveyImage("FieldServiceApp.Resources.Images.survey0.png", Question3Rating1Tapped);
            Question3Rating2Image = CreateSurveyImage("FieldServiceApp.Resources.Images.survey1.png", Question3Rating2Tapped);
            Question3Rating3Image = CreateSurveyImage("FieldServiceApp.Resources.Images.survey2.png", Question3Rating3Tapped);
            Question3Rating4Image = CreateSurveyImage("FieldServiceApp.Resources.Images.survey3.png", Question3Rating4Tapped);
            Question3Rating5Image = CreateSurveyImage("FieldServiceApp.Resources.Images.survey4.png", Question3Rating5Tapped);
            AddQuestionRow(surveyGrid, 2, LightRowColor, Question3Label, Question3Rating1Image, Question3Rating2Image, Question3Rating3Image, Question3Rating4Image, Question3Rating5Image);

            Question4Label = CreateQuestionLabel("How satisfied were you with the turnaround time of the job?");
            Question4Rating1Image = CreateSurveyImage("FieldServiceApp.Resources.Images.survey0.png", Question4Rating1Tapped);
            Question4Rating2Image = CreateSurveyImage("FieldServiceApp.Resources.Images.survey1.png", Question4Rating2Tapped);
            Question4Rating3Image = CreateSurveyImage("FieldServiceApp.Resources.Images.survey2.png", Question4Rating3Tapped);
            Question4Rating4Image = CreateSurveyImage("FieldServiceApp.Resources.Images.survey3.png", Question4Rating4Tapped);
            Question4Rating5Image = CreateSurveyImage("FieldServiceApp.Resources.Images.survey4.png", Question4Rating5Tapped);
            AddQuestionRow(surveyGrid, 3, DarkRowColor, Question4Label, Question4Rating1Image, Question4Rating2Image, Question4Rating3Image, Question4Rating4Image, Question4Rating5Image);

            var submitButton = CreateActionButton("Submit");
            submitButton.Margin = new Thickness(0, 30);
            submitButton.HorizontalOptions = LayoutOptions.Center;
            submitButton.ButtonTapped += DoneTapped;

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
            // The markup extension is used from code by calling ProvideValue with a null service
            // provider.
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
            // Close and Submit share this border, corner, image size and text colour styling, and
            // the same accept image.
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
            // Image has no click event, so each image gets its own TapGestureRecognizer to raise
            // the given handler.
            var tap = new TapGestureRecognizer();
            tap.Tapped += tapped;
            image.GestureRecognizers.Add(tap);
            return image;
        }

        static void AddQuestionRow(Grid grid, int row, Color background, Label question, params Image[] images)
        {
            // The background layout spans all six columns and is added before the label and
            // images, so it draws beneath them.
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
                // Images fill columns 1 to 5 in argument order, leaving column 0 to the question.
                Grid.SetColumn(images[i], i + 1);
                grid.Children.Add(images[i]);
            }
        }
    }
}
