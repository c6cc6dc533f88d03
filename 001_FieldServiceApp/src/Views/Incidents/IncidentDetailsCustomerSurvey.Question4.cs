using FieldServiceApp.Helpers;
using System;
using System.Reflection;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FieldServiceApp.Views.Incidents
{
    public partial class IncidentDetailsCustomerSurvey : ContentView
    {
        static ImageSource LoadSurveyImage(string fileName)
        {
            return ImageSource.FromResource("FieldServiceApp.Resources.Images." + fileName, typeof(ImageResourceExtension).GetTypeInfo().Assembly);
        }

        public void Db(object sender, EventArgs e)
        {
            _qf = 2;
            Dda.Source = LoadSurveyImage("survey0.png");
            Ddb.Source = LoadSurveyImage("survey1a.png");
            Ddc.Source = LoadSurveyImage("survey2.png");
            Ddd.Source = LoadSurveyImage("survey3.png");
            Dde.Source = LoadSurveyImage("survey4.png");
        }

        public void Dc(object sender, EventArgs e)
        {
            _qf = 3;
            Dda.Source = LoadSurveyImage("survey0.png");
            Ddb.Source = LoadSurveyImage("survey1.png");
            Ddc.Source = LoadSurveyImage("survey2a.png");
            Ddd.Source = LoadSurveyImage("survey3.png");
            Dde.Source = LoadSurveyImage("survey4.png");
        }

        public void Dd(object sender, EventArgs e)
        {
            _qf = 4;
            Dda.Source = LoadSurveyImage("survey0.png");
            Ddb.Source = LoadSurveyImage("survey1.png");
            Ddc.Source = LoadSurveyImage("survey2.png");
            Ddd.Source = LoadSurveyImage("survey3a.png");
            Dde.Source = LoadSurveyImage("survey4.png");
        }

        public void De(object sender, EventArgs e)
        {
            _qf = 5;
            Dda.Source = LoadSurveyImage("survey0.png");
            Ddb.Source = LoadSurveyImage("survey1.png");
            Ddc.Source = LoadSurveyImage("survey2.png");
            Ddd.Source = LoadSurveyImage("survey3.png");
            Dde.Source = LoadSurveyImage("survey4a.png");
        }
    }
}
