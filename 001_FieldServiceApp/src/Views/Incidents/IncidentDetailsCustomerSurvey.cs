/*
 * Drives a four-question customer survey view. Each question has five tappable rating images, and
 * each tap handler stores the chosen score in a per-question field, then swaps that question's
 * images so only the tapped position shows its highlighted variant. The done handler formats the
 * four scores into a text summary and shows it in an alert. When the user declines to retake, it
 * passes that summary to the email step and then replaces the root page with the main screen. The
 * email step reads the active user's full name, builds a message to one fixed recipient and opens
 * the device mail composer, reporting failures through a message helper. The steps share state
 * through instance fields, so the summary has to be built before the email body.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;
using FieldServiceApp.Helpers;
using FieldServiceApp.Models;
using FieldServiceApp.Models.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FieldServiceApp.Views.Incidents
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class IncidentDetailsCustomerSurvey : ContentView
	{
	    /// <summary>
	    /// Score chosen for each question, 1 to 5 once tapped. Each field keeps its default of 0
	    /// until its question is answered, and DoneTapped reports that 0 unchanged, so an
	    /// unanswered question appears as "Question N = 0".
	    /// </summary>
	    int _question1Rating, _question2Rating, _question3Rating, _question4Rating;

        /// <summary>
        /// DoneTapped writes _results and SendEmail reads it to build _body, so SendEmail depends
        /// on DoneTapped having run first. Before that _results is null, and string concatenation
        /// treats a null operand as empty.
        /// </summary>
        string _results, _body;

        /// <summary>
        /// Recreated on every SendEmail call and handed to the email message as its To list.
        /// </summary>
        List<string> _recipients;

        public IncidentDetailsCustomerSurvey ()
		{
			// InitializeComponent must run first because it creates the named labels and images
			// that the rest of the constructor and every tap handler use; touching them earlier
			// would find them unset.
			InitializeComponent ();

		    // Only phones get the compact layout below; tablets, desktops and other idioms keep
		    // the margins, sizes and wrapping declared in the XAML.
		    if (Device.Idiom != TargetIdiom.Phone)
		        return;

		    // A uniform 2-unit margin on all four sides of each question label tightens the
		    // spacing on a small screen.
		    Question1Label.Margin = new Thickness(2,2,2,2);

		    Question2Label.Margin = new Thickness(2,2,2,2);

		    Question3Label.Margin = new Thickness(2,2,2,2);

		    Question4Label.Margin = new Thickness(2,2,2,2);



            // GetNamedSize resolves the platform's Small text size for a Label, so the resulting
            // size depends on the platform rather than being one fixed number.
            Question1Label.FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label));

		    Question2Label.FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label));
		    Question3Label.FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label));
		    Question4Label.FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label));

            // Word wrapping lets long question text break across lines at word boundaries instead
            // of running past the edge of a narrow screen.
            Question1Label.LineBreakMode = LineBreakMode.WordWrap;

		    Question2Label.LineBreakMode = LineBreakMode.WordWrap;
		    Question3Label.LineBreakMode = LineBreakMode.WordWrap;
		    Question4Label.LineBreakMode = LineBreakMode.WordWrap;
        }

        /// <summary>
        /// Leaves the survey without building results or sending anything: replacing ParentPage on
        /// the shared root view model swaps the displayed page for a new main screen.
        /// </summary>
        public void HomeTapped(object sender, EventArgs e)
        {
            RootPageViewModel.Instance.ParentPage = new MainScreen();
        }

        public async void DoneTapped(object sender, EventArgs e)
        {
            // Builds the summary from the current rating fields, one line per question. For
            // ratings 4, 5, 3 and 0 it yields "Question 1 = 4", "Question 2 = 5", "Question 3 = 3"
            // and "Question 4 = 0 " on separate lines, the last with a trailing space.
            _results = "Question 1 = " + _question1Rating + "\n" +
                       "Question 2 = " + _question2Rating + "\n" +
                       "Question 3 = " + _question3Rating + "\n" +
                       "Question 4 = " + _question4Rating + " ";
            
            // DisplayAlert returns true for its accept button, labelled "No" here, and false for
            // its cancel button, labelled "Yes". Answering No to a retake therefore sends the
            // email and goes home. Answering Yes just closes the alert and leaves this view and
            // its current ratings in place to be changed.
            if (await Application.Current.MainPage.DisplayAlert("Your Surveying Results", _results + "\n\n" +
                                                                                          "You Want To Retake A Survey?",
                                                                                          "No", "Yes"))
            {
                // Awaited before navigating, so the composer and any result message appear while
                // this view is still shown. Navigation follows whether or not email worked,
                // because SendEmail reports its own errors instead of rethrowing them.
                await SendEmail();

                // Runs only after SendEmail has completed, replacing the root page with a fresh
                // main screen.
                RootPageViewModel.Instance.ParentPage = new MainScreen();
            }
        }

        public async Task SendEmail()
        {
            
            // A single fixed recipient. The list is rebuilt on each call rather than reused from
            // an earlier send.
            _recipients = new List<string> { "support@survey-desk.example" };

            // The name lookup sits before the try block, so only the message construction, the
            // compose call and the thank-you message are covered by the catch clauses below.
            var fullName = Models.StaticData.ActiveUser.ReadFieldInformation("FullName");
            
            // Prefixes the summary built by DoneTapped with the user's name. The body reads as the
            // name, then "'s Surveying Results: ", then the four question lines.
            _body = fullName + "'s Surveying Results: " + _results ;

            try
            {
                // Subject and body are plain text; _body already carries the name and the score
                // lines.
                var message = new EmailMessage
                {
                    Subject = "Client Surveying Results",
                    Body = _body,
                    To = _recipients
                };
                    // Opens the platform's mail composer with subject, body and recipient already
                    // filled in; the user finishes or abandons the message there.
                    await Email.ComposeAsync(message);

                    // Shown only when ComposeAsync returns without throwing. Either catch path
                    // skips it and shows an error message instead.
                    Display.DisplayMessage("", "Thank you for taking the survey, your feedback is greatly appreciated", "Ok");

            }
            catch (FeatureNotSupportedException)
            {
                // Xamarin.Essentials raises FeatureNotSupportedException when the device cannot
                // compose email. C# requires this narrower clause to come before the general
                // Exception clause below.
                Display.DisplayMessage("Email Error", "Email is not supported on this device", "Ok");
            }
            catch (Exception ex)
            {
                // Any other failure is shown using the exception's own message and swallowed, so
                // control returns normally to DoneTapped, which then navigates home.
                Display.DisplayMessage("Email Error", ex.Message, "Ok");
            }
        }

        /// <summary>
        /// Each rating handler follows one pattern: store the score, then reload all five images of
        /// that question. The tapped position gets its highlighted "a" resource and the other four
        /// revert to their plain resources. Resetting every image, not just the new one, is what
        /// clears an earlier highlight on the same question.
        /// </summary>
        public void Question1Rating1Tapped(object sender, EventArgs e)
        {
            _question1Rating = 1;

            // Resources are loaded from the assembly that holds ImageResourceExtension, so each
            // resource name must match a file embedded in that assembly. A name that matches
            // nothing there yields no image.
            Question1Rating1Image.Source = ImageSource.FromResource("FieldServiceApp.Resources.Images.survey0a.png",
                typeof(ImageResourceExtension).GetTypeInfo().Assembly);
            Question1Rating2Image.Source = ImageSource.FromResource("FieldServiceApp.Resources.Images.survey1.png",
                typeof(ImageResourceExtension).GetTypeInfo().Assembly);
            Question1Rating3Image.Source = ImageSource.FromResource("FieldServiceApp.Resources.Images.survey2.png",
                typeof(ImageResourceExtension).GetTypeInfo().Assembly);
            Question1Rating4Image.Source = ImageSource.FromResource("FieldServiceApp.Resources.Images.survey3.png",
                typeof(ImageResourceExtension).GetTypeInfo().Assembly);
            Question1Rating5Image.Source = ImageSource.FromResource("FieldServiceApp.Resources.Images.survey4.png",
                typeof(ImageResourceExtension).GetTypeInfo().Assembly);
        }

        /// <summary>
        /// Score 2. The second image gets the survey1a highlight, and the first goes back to plain
        /// survey0, undoing an earlier tap on rating 1.
        /// </summary>
        public void Question1Rating2Tapped(object sender, EventArgs e)
        {
            _question1Rating = 2;

            Question1Rating1Image.Source = ImageSource.FromResource("FieldServiceApp.Resources.Images.survey0.png",
                typeof(ImageResourceExtension).GetTypeInfo().Assembly);
            Question1Rating2Image.Source = ImageSource.FromResource("FieldServiceApp.Resources.Images.survey1a.png",
                typeof(ImageResourceExtension).GetTypeInfo().Assembly);
            Question1Rating3Image.Source = ImageSource.FromResource("FieldServiceApp.Resources.Images.survey2.png",
                typeof(ImageResourceExtension).GetTypeInfo().Assembly);
            Question1Rating4Image.Source = ImageSource.FromResource("FieldServiceApp.Resources.Images.survey3.png",
                typeof(ImageResourceExtension).GetTypeInfo().Assembly);
            Question1Rating5Image.Source = ImageSource.FromResource("FieldServiceApp.Resources.Images.survey4.png",
                typeof(ImageResourceExtension).GetTypeInfo().Assembly);

        }

        /// <summary>
        /// Score 3 for question 1. For example, after rating 5 was tapped, this sets image five
        /// back to survey4 and image three to survey2a, leaving exactly one highlighted image.
        /// </summary>
        public void Question1Rating3Tapped(object sender, EventArgs e)
        {
            _question1Rating = 3;

            Question1Rating1Image.Source = ImageSource.FromResource("FieldServiceApp.Resources.Images.survey0.png",
                typeof(ImageResourceExtension).GetTypeInfo().Assembly);
            Question1Rating2Image.Source = ImageSource.FromResource("FieldServiceApp.Resources.Images.survey1.png",
                typeof(ImageResourceExtension).GetTypeInfo().Assembly);
            Question1Rating3Image.Source = ImageSource.FromResource("FieldServiceApp.Resources.Images.survey2a.png",
                typeof(ImageResourceExtension).GetTypeInfo().Assembly);
            Question1Rating4Image.Source = ImageSource.FromResource("FieldServiceApp.Resources.Images.survey3.png",
                typeof(ImageResourceExtension).GetTypeInfo().Assembly);
            Question1Rating5Image.Source = ImageSource.FromResource("FieldServiceApp.Resources.Images.survey4.png",
                typeof(ImageResourceExtension).GetTypeInfo().Assembly);

        }

        /// <summary>
        /// Score 4. Only the fourth image uses its highlighted variant; the rest are set to plain.
        /// </summary>
        public void Question1Rating4Tapped(object sender, EventArgs e)
        {
            _question1Rating = 4;

            Question1Rating1Image.Source = ImageSource.FromResource("FieldServiceApp.Resources.Images.survey0.png",
                typeof(ImageResourceExtension).GetTypeInfo().Assembly);
            Question1Rating2Image.Source = ImageSource.FromResource("FieldServiceApp.Resources.Images.survey1.png",
                typeof(ImageResourceExtension).GetTypeInfo().Assembly);
            Question1Rating3Image.Source = ImageSource.FromResource("FieldServiceApp.Resources.Images.survey2.png",
                typeof(ImageResourceExtension).GetTypeInfo().Assembly);
            Question1Rating4Image.Source = ImageSource.FromResource("FieldServiceApp.Resources.Images.survey3a.png",
                typeof(ImageResourceExtension).GetTypeInfo().Assembly);
            Question1Rating5Image.Source = ImageSource.FromResource("FieldServiceApp.Resources.Images.survey4.png",
                typeof(ImageResourceExtension).GetTypeInfo().Assembly);

        }

        /// <summary>
        /// Score 5, the top of the range. Only the fifth image is highlighted.
        /// </summary>
        public void Question1Rating5Tapped(object sender, EventArgs e)
        {
            _question1Rating = 5;

            Question1Rating1Image.Source = ImageSource.FromResource("FieldServiceApp.Resources.Images.survey0.png",
                typeof(ImageResourceExtension).GetTypeInfo().Assembly);
            Question1Rating2Image.Source = ImageSource.FromResource("FieldServiceApp.Resources.Images.survey1.png",
                typeof(ImageResourceExtension).GetTypeInfo().Assembly);
            Question1Rating3Image.Source = ImageSource.FromResource("FieldServiceApp.Resources.Images.survey2.png",
                typeof(ImageResourceExtension).GetTypeInfo().Assembly);
            Question1Rating4Image.Source = ImageSource.FromResource("FieldServiceApp.Resources.Images.survey3.png",
                typeof(ImageResourceExtension).GetTypeInfo().Assembly);
            Question1Rating5Image.Source = ImageSource.FromResource("FieldServiceApp.Resources.Images.survey4a.png",
                typeof(ImageResourceExtension).GetTypeInfo().Assembly);

        }

        /// <summary>
        /// Question 2 handlers mirror question 1's. They write only _question2Rating and touch only
        /// Question2 images, so a tap on one question never changes another question's score or
        /// highlight.
        /// </summary>
        public void Question2Rating1Tapped(object sender, EventArgs e)
        {
            _question2Rating = 1;

            Question2Rating1Image.Source = ImageSource.FromResource("FieldServiceApp.Resources.Images.survey0a.png",
                typeof(ImageResourceExtension).GetTypeInfo().Assembly);
            Question2Rating2Image.Source = ImageSource.FromResource("FieldServiceApp.Resources.Images.survey1.png",
                typeof(ImageResourceExtension).GetTypeInfo().Assembly);
            Question2Rating3Image.Source = ImageSource.FromResource("FieldServiceApp.Resources.Images.survey2.png",
                typeof(ImageResourceExtension).GetTypeInfo().Assembly);
            Question2Rating4Image.Source = ImageSource.FromResource("FieldServiceApp.Resources.Images.survey3.png",
                typeof(ImageResourceExtension).GetTypeInfo().Assembly);
            Question2Rating5Image.Source = ImageSource.FromResource("FieldServiceApp.Resources.Images.survey4.png",
                typeof(ImageResourceExtension).GetTypeInfo().Assembly);
        }

        /// <summary>
        /// Score 2 for question 2. The second image gets survey1a and the other four are reset.
        /// </summary>
        public void Question2Rating2Tapped(object sender, EventArgs e)
        {
            _question2Rating = 2;

            Question2Rating1Image.Source = ImageSource.FromResource("FieldServiceApp.Resources.Images.survey0.png",
                typeof(ImageResourceExtension).GetTypeInfo().Assembly);
            Question2Rating2Image.Source = ImageSource.FromResource("FieldServiceApp.Resources.Images.survey1a.png",
                typeof(ImageResourceExtension).GetTypeInfo().Assembly);
            Question2Rating3Image.Source = ImageSource.FromResource("FieldServiceApp.Resources.Images.survey2.png",
                typeof(ImageResourceExtension).GetTypeInfo().Assembly);
            Question2Rating4Image.Source = ImageSource.FromResource("FieldServiceApp.Resources.Images.survey3.png",
                typeof(ImageResourceExtension).GetTypeInfo().Assembly);
            Question2Rating5Image.Source = ImageSource.FromResource("FieldServiceApp.Resources.Images.survey4.png",
                typeof(ImageResourceExtension).GetTypeInfo().Assembly);

        }

        /// <summary>
        /// Score 3 for question 2, highlighting the third image with survey2a.
        /// </summary>
        public void Question2Rating3Tapped(object sender, EventArgs e)
        {
            _question2Rating = 3;

            Question2Rating1Image.Source = ImageSource.FromResource("FieldServiceApp.Resources.Images.survey0.png",
                typeof(ImageResourceExtension).GetTypeInfo().Assembly);
            Question2Rating2Image.Source = ImageSource.FromResource("FieldServiceApp.Resources.Images.survey1.png",
                typeof(ImageResourceExtension).GetTypeInfo().Assembly);
            Question2Rating3Image.Source = ImageSource.FromResource("FieldServiceApp.Resources.Images.survey2a.png",
                typeof(ImageResourceExtension).GetTypeInfo().Assembly);
            Question2Rating4Image.Source = ImageSource.FromResource("FieldServiceApp.Resources.Images.survey3.png",
                typeof(ImageResourceExtension).GetTypeInfo().Assembly);
            Question2Rating5Image.Source = ImageSource.FromResource("FieldServiceApp.Resources.Images.survey4.png",
                typeof(ImageResourceExtension).GetTypeInfo().Assembly);

        }

        /// <summary>
        /// Score 4 for question 2, highlighting the fourth image with survey3a.
        /// </summary>
        public void Question2Rating4Tapped(object sender, EventArgs e)
        {
            _question2Rating = 4;

            Question2Rating1Image.Source = ImageSource.FromResource("FieldServiceApp.Resources.Images.survey0.png",
                typeof(ImageResourceExtension).GetTypeInfo().Assembly);
            Question2Rating2Image.Source = ImageSource.FromResource("FieldServiceApp.Resources.Images.survey1.png",
                typeof(ImageResourceExtension).GetTypeInfo().Assembly);
            Question2Rating3Image.Source = ImageSource.FromResource("FieldServiceApp.Resources.Images.survey2.png",
                typeof(ImageResourceExtension).GetTypeInfo().Assembly);
            Question2Rating4Image.Source = ImageSource.FromResource("FieldServiceApp.Resources.Images.survey3a.png",
                typeof(ImageResourceExtension).GetTypeInfo().Assembly);
            Question2Rating5Image.Source = ImageSource.FromResource("FieldServiceApp.Resources.Images.survey4.png",
                typeof(ImageResourceExtension).GetTypeInfo().Assembly);

        }

        /// <summary>
        /// Score 5 for question 2, highlighting the fifth image with survey4a.
        /// </summary>
        public void Question2Rating5Tapped(object sender, EventArgs e)
        {
            _question2Rating = 5;

            Question2Rating1Image.Source = ImageSource.FromResource("FieldServiceApp.Resources.Images.survey0.png",
                typeof(ImageResourceExtension).GetTypeInfo().Assembly);
            Question2Rating2Image.Source = ImageSource.FromResource("FieldServiceApp.Resources.Images.survey1.png",
                typeof(ImageResourceExtension).GetTypeInfo().Assembly);
            Question2Rating3Image.Source = ImageSource.FromResource("FieldServiceApp.Resources.Images.survey2.png",
                typeof(ImageResourceExtension).GetTypeInfo().Assembly);
            Question2Rating4Image.Source = ImageSource.FromResource("FieldServiceApp.Resources.Images.survey3.png",
                typeof(ImageResourceExtension).GetTypeInfo().Assembly);
            Question2Rating5Image.Source = ImageSource.FromResource("FieldServiceApp.Resources.Images.survey4a.png",
                typeof(ImageResourceExtension).GetTypeInfo().Assembly);

        }

        /// <summary>
        /// Question 3 handlers follow the same pattern, writing _question3Rating and updating only
        /// Question3 images. Score 1 highlights the first image with survey0a.
        /// </summary>
        public void Question3Rating1Tapped(object sender, EventArgs e)
        {
            _question3Rating = 1;

            Question3Rating1Image.Source = ImageSource.FromResource("FieldServiceApp.Resources.Images.survey0a.png",
                typeof(ImageResourceExtension).GetTypeInfo().Assembly);
            Question3Rating2Image.Source = ImageSource.FromResource("FieldServiceApp.Resources.Images.survey1.png",
                typeof(ImageResourceExtension).GetTypeInfo().Assembly);
            Question3Rating3Image.Source = ImageSource.FromResource("FieldServiceApp.Resources.Images.survey2.png",
                typeof(ImageResourceExtension).GetTypeInfo().Assembly);
            Question3Rating4Image.Source = ImageSource.FromResource("FieldServiceApp.Resources.Images.survey3.png",
                typeof(ImageResourceExtension).GetTypeInfo().Assembly);
            Question3Rating5Image.Source = ImageSource.FromResource("FieldServiceApp.Resources.Images.survey4.png",
                typeof(ImageResourceExtension).GetTypeInfo().Assembly);
        }

        /// <summary>
        /// Score 2 for question 3. The survey1a highlight moves to the second image and the first
        /// is reset to plain.
        /// </summary>
        public void Question3Rating2Tapped(object sender, EventArgs e)
        {
            _question3Rating = 2;

            Question3Rating1Image.Source = ImageSource.FromResource("FieldServiceApp.Resources.Images.survey0.png",
                typeof(ImageResourceExtension).GetTypeInfo().Assembly);
            Question3Rating2Image.Source = ImageSource.FromResource("FieldServiceApp.Resources.Images.survey1a.png",
                typeof(ImageResourceExtension).GetTypeInfo().Assembly);
            Question3Rating3Image.Source = ImageSource.FromResource("FieldServiceApp.Resources.Images.survey2.png",
                typeof(ImageResourceExtension).GetTypeInfo().Assembly);
            Question3Rating4Image.Source = ImageSource.FromResource("FieldServiceApp.Resources.Images.survey3.png",
                typeof(ImageResourceExtension).GetTypeInfo().Assembly);
            Question3Rating5Image.Source = ImageSource.FromResource("FieldServiceApp.Resources.Images.survey4.png",
                typeof(ImageResourceExtension).GetTypeInfo().Assembly);
        }

        /// <summary>
        /// Score 3 for question 3, the middle of the 1 to 5 range.
        /// </summary>
        public void Question3Rating3Tapped(object sender, EventArgs e)
        {
            _question3Rating = 3;

            Question3Rating1Image.Source = ImageSource.FromResource("FieldServiceApp.Resources.Images.survey0.png",
                typeof(ImageResourceExtension).GetTypeInfo().Assembly);
            Question3Rating2Image.Source = ImageSource.FromResource("FieldServiceApp.Resources.Images.survey1.png",
                typeof(ImageResourceExtension).GetTypeInfo().Assembly);
            Question3Rating3Image.Source = ImageSource.FromResource("FieldServiceApp.Resources.Images.survey2a.png",
                typeof(ImageResourceExtension).GetTypeInfo().Assembly);
            Question3Rating4Image.Source = ImageSource.FromResource("FieldServiceApp.Resources.Images.survey3.png",
                typeof(ImageResourceExtension).GetTypeInfo().Assembly);
            Question3Rating5Image.Source = ImageSource.FromResource("FieldServiceApp.Resources.Images.survey4.png",
                typeof(ImageResourceExtension).GetTypeInfo().Assembly);
        }

        /// <summary>
        /// Score 4 for question 3, highlighting the fourth image with survey3a.
        /// </summary>
        public void Question3Rating4Tapped(object sender, EventArgs e)
        {
            _question3Rating = 4;

            Question3Rating1Image.Source = ImageSource.FromResource("FieldServiceApp.Resources.Images.survey0.png",
                typeof(ImageResourceExtension).GetTypeInfo().Assembly);
            Question3Rating2Image.Source = ImageSource.FromResource("FieldServiceApp.Resources.Images.survey1.png",
                typeof(ImageResourceExtension).GetTypeInfo().Assembly);
            Question3Rating3Image.Source = ImageSource.FromResource("FieldServiceApp.Resources.Images.survey2.png",
                typeof(ImageResourceExtension).GetTypeInfo().Assembly);
            Question3Rating4Image.Source = ImageSource.FromResource("FieldServiceApp.Resources.Images.survey3a.png",
                typeof(ImageResourceExtension).GetTypeInfo().Assembly);
            Question3Rating5Image.Source = ImageSource.FromResource("FieldServiceApp.Resources.Images.survey4.png",
                typeof(ImageResourceExtension).GetTypeInfo().Assembly);
        }

        /// <summary>
        /// Score 5 for question 3. Any earlier highlight on images one to four is cleared by
        /// resetting them to plain.
        /// </summary>
        public void Question3Rating5Tapped(object sender, EventArgs e)
        {
            _question3Rating = 5;

            Question3Rating1Image.Source = ImageSource.FromResource("FieldServiceApp.Resources.Images.survey0.png",
                typeof(ImageResourceExtension).GetTypeInfo().Assembly);
            Question3Rating2Image.Source = ImageSource.FromResource("FieldServiceApp.Resources.Images.survey1.png",
                typeof(ImageResourceExtension).GetTypeInfo().Assembly);
            Question3Rating3Image.Source = ImageSource.FromResource("FieldServiceApp.Resources.Images.survey2.png",
                typeof(ImageResourceExtension).GetTypeInfo().Assembly);
            Question3Rating4Image.Source = ImageSource.FromResource("FieldServiceApp.Resources.Images.survey3.png",
                typeof(ImageResourceExtension).GetTypeInfo().Assembly);
            Question3Rating5Image.Source = ImageSource.FromResource("FieldServiceApp.Resources.Images.survey4a.png",
                typeof(ImageResourceExtension).GetTypeInfo().Assembly);
        }

        /// <summary>
        /// Score 1 for question 4. It sets _question4Rating, the value DoneTapped reports on the
        /// last summary line, and highlights the first of question 4's images.
        /// </summary>
        public void Question4Rating1Tapped(object sender, EventArgs e)
        {
            _question4Rating = 1;

            Question4Rating1Image.Source = ImageSource.FromResource("FieldServiceApp.Resources.Images.survey0a.png",
                typeof(ImageResourceExtension).GetTypeInfo().Assembly);
            Question4Rating2Image.Source = ImageSource.FromResource("FieldServiceApp.Resources.Images.survey1.png",
                typeof(ImageResourceExtension).GetTypeInfo().Assembly);
            Question4Rating3Image.Source = ImageSource.FromResource("FieldServiceApp.Resources.Images.survey2.png",
                typeof(ImageResourceExtension).GetTypeInfo().Assembly);
            Question4Rating4Image.Source = ImageSource.FromResource("FieldServiceApp.Resources.Images.survey3.png",
                typeof(ImageResourceExtension).GetTypeInfo().Assembly);
            Question4Rating5Image.Source = ImageSource.FromResource("FieldServiceApp.Resources.Images.survey4.png",
                typeof(ImageResourceExtension).GetTypeInfo().Assembly);
        }
    }
}
