/*
 * Records a rating of 2 to 5 for survey question 4 when one of its rating images is tapped, then
 * redraws all five rating images so that only the tapped one shows its highlighted variant. Each
 * handler stores the rating in the shared _question4Rating field of this partial class. It then
 * reloads every image through LoadSurveyImage, which clears any earlier highlight whatever was
 * tapped before.
 */
using FieldServiceApp.Helpers;
using System;
using System.Reflection;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FieldServiceApp.Views.Incidents
{
    public partial class IncidentDetailsCustomerSurvey : ContentView
    {
        /// <summary>
        /// Turns a file name into an embedded resource id by adding the images namespace prefix,
        /// and looks it up in the assembly that contains ImageResourceExtension; for example,
        /// survey2a.png becomes FieldServiceApp.Resources.Images.survey2a.png.
        /// </summary>
        static ImageSource LoadSurveyImage(string fileName)
        {
            return ImageSource.FromResource("FieldServiceApp.Resources.Images." + fileName, typeof(ImageResourceExtension).GetTypeInfo().Assembly);
        }

        public void Question4Rating2Tapped(object sender, EventArgs e)
        {
            _question4Rating = 2;
            Question4Rating1Image.Source = LoadSurveyImage("survey0.png");
            // Position n uses survey{n-1}.png, and its highlighted form adds an a before the
            // extension, so the tapped second image gets survey1a.png.
            Question4Rating2Image.Source = LoadSurveyImage("survey1a.png");
            Question4Rating3Image.Source = LoadSurveyImage("survey2.png");
            Question4Rating4Image.Source = LoadSurveyImage("survey3.png");
            Question4Rating5Image.Source = LoadSurveyImage("survey4.png");
        }

        public void Question4Rating3Tapped(object sender, EventArgs e)
        {
            _question4Rating = 3;
            Question4Rating1Image.Source = LoadSurveyImage("survey0.png");
            Question4Rating2Image.Source = LoadSurveyImage("survey1.png");
            Question4Rating3Image.Source = LoadSurveyImage("survey2a.png");
            Question4Rating4Image.Source = LoadSurveyImage("survey3.png");
            Question4Rating5Image.Source = LoadSurveyImage("survey4.png");
        }

        public void Question4Rating4Tapped(object sender, EventArgs e)
        {
            _question4Rating = 4;
            Question4Rating1Image.Source = LoadSurveyImage("survey0.png");
            Question4Rating2Image.Source = LoadSurveyImage("survey1.png");
            Question4Rating3Image.Source = LoadSurveyImage("survey2.png");
            Question4Rating4Image.Source = LoadSurveyImage("survey3a.png");
            Question4Rating5Image.Source = LoadSurveyImage("survey4.png");
        }

        public void Question4Rating5Tapped(object sender, EventArgs e)
        {
            // All five sources are reset here, because the handler never reads which image was
            // highlighted before.
            _question4Rating = 5;
            Question4Rating1Image.Source = LoadSurveyImage("survey0.png");
            Question4Rating2Image.Source = LoadSurveyImage("survey1.png");
            Question4Rating3Image.Source = LoadSurveyImage("survey2.png");
            Question4Rating4Image.Source = LoadSurveyImage("survey3.png");
            Question4Rating5Image.Source = LoadSurveyImage("survey4a.png");
        }
    }
}
