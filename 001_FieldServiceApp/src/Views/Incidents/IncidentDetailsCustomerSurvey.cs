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
	    int _qo, _qt, _qthr, _qf;

        string _results, _body;

        List<string> _recipients;

        public IncidentDetailsCustomerSurvey ()
		{
			InitializeComponent ();

		    if (Device.Idiom != TargetIdiom.Phone)
		        return;

		    Qone.Margin = new Thickness(2,2,2,2);

		    Qtwo.Margin = new Thickness(2,2,2,2);

		    Qtr.Margin = new Thickness(2,2,2,2);

		    Qfour.Margin = new Thickness(2,2,2,2);



            Qone.FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label));

		    Qtwo.FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label));
		    Qtr.FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label));
		    Qfour.FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label));

            Qone.LineBreakMode = LineBreakMode.WordWrap;

		    Qtwo.LineBreakMode = LineBreakMode.WordWrap;
		    Qtr.LineBreakMode = LineBreakMode.WordWrap;
		    Qfour.LineBreakMode = LineBreakMode.WordWrap;
        }

        public void HomeTabbed(object sender, EventArgs e)
        {
            RootPageViewModel.Instance.ParentPage = new MainScreen();
        }

        public async void DoneTabbed(object sender, EventArgs e)
        {
            _results = "Question 1 = " + _qo + "\n" +
                       "Question 2 = " + _qt + "\n" +
                       "Question 3 = " + _qthr + "\n" +
                       "Question 4 = " + _qf + " ";
            
            if (await Application.Current.MainPage.DisplayAlert("Your Surveying Results", _results + "\n\n" +
                                                                                          "You Want To Retake A Survey?",
                                                                                          "No", "Yes"))
            {
                await SendEmail();

                RootPageViewModel.Instance.ParentPage = new MainScreen();
            }
        }

        public async Task SendEmail()
        {
            
            _recipients = new List<string> { "support@survey-desk.example" };

            var firstName = Models.StaticData.ActiveUser.ReadFieldInformation("FullName");
            
            _body = firstName + "'s Surveying Results: " + _results ;

            try
            {
                var message = new EmailMessage
                {
                    Subject = "Client Surveying Results",
                    Body = _body,
                    To = _recipients
                };
                    await Email.ComposeAsync(message);

                    Display.DisplayMessage("", "Thank you for taking the survey, your feedback is greatly appreciated", "Ok");

            }
            catch (FeatureNotSupportedException)
            {
                Display.DisplayMessage("Email Error", "Email is not supported on this device", "Ok");
            }
            catch (Exception ex)
            {
                Display.DisplayMessage("Email Error", ex.Message, "Ok");
            }
        }

        public void Aa(object sender, EventArgs e)
        {
            _qo = 1;

            Aaa.Source = ImageSource.FromResource("FieldServiceApp.Resources.Images.survey0a.png",
                typeof(ImageResourceExtension).GetTypeInfo().Assembly);
            Aab.Source = ImageSource.FromResource("FieldServiceApp.Resources.Images.survey1.png",
                typeof(ImageResourceExtension).GetTypeInfo().Assembly);
            Aac.Source = ImageSource.FromResource("FieldServiceApp.Resources.Images.survey2.png",
                typeof(ImageResourceExtension).GetTypeInfo().Assembly);
            Aad.Source = ImageSource.FromResource("FieldServiceApp.Resources.Images.survey3.png",
                typeof(ImageResourceExtension).GetTypeInfo().Assembly);
            Aae.Source = ImageSource.FromResource("FieldServiceApp.Resources.Images.survey4.png",
                typeof(ImageResourceExtension).GetTypeInfo().Assembly);
        }

        public void Ab(object sender, EventArgs e)
        {
            _qo = 2;

            Aaa.Source = ImageSource.FromResource("FieldServiceApp.Resources.Images.survey0.png",
                typeof(ImageResourceExtension).GetTypeInfo().Assembly);
            Aab.Source = ImageSource.FromResource("FieldServiceApp.Resources.Images.survey1a.png",
                typeof(ImageResourceExtension).GetTypeInfo().Assembly);
            Aac.Source = ImageSource.FromResource("FieldServiceApp.Resources.Images.survey2.png",
                typeof(ImageResourceExtension).GetTypeInfo().Assembly);
            Aad.Source = ImageSource.FromResource("FieldServiceApp.Resources.Images.survey3.png",
                typeof(ImageResourceExtension).GetTypeInfo().Assembly);
            Aae.Source = ImageSource.FromResource("FieldServiceApp.Resources.Images.survey4.png",
                typeof(ImageResourceExtension).GetTypeInfo().Assembly);

        }

        public void Ac(object sender, EventArgs e)
        {
            _qo = 3;

            Aaa.Source = ImageSource.FromResource("FieldServiceApp.Resources.Images.survey0.png",
                typeof(ImageResourceExtension).GetTypeInfo().Assembly);
            Aab.Source = ImageSource.FromResource("FieldServiceApp.Resources.Images.survey1.png",
                typeof(ImageResourceExtension).GetTypeInfo().Assembly);
            Aac.Source = ImageSource.FromResource("FieldServiceApp.Resources.Images.survey2a.png",
                typeof(ImageResourceExtension).GetTypeInfo().Assembly);
            Aad.Source = ImageSource.FromResource("FieldServiceApp.Resources.Images.survey3.png",
                typeof(ImageResourceExtension).GetTypeInfo().Assembly);
            Aae.Source = ImageSource.FromResource("FieldServiceApp.Resources.Images.survey4.png",
                typeof(ImageResourceExtension).GetTypeInfo().Assembly);

        }

        public void Ad(object sender, EventArgs e)
        {
            _qo = 4;

            Aaa.Source = ImageSource.FromResource("FieldServiceApp.Resources.Images.survey0.png",
                typeof(ImageResourceExtension).GetTypeInfo().Assembly);
            Aab.Source = ImageSource.FromResource("FieldServiceApp.Resources.Images.survey1.png",
                typeof(ImageResourceExtension).GetTypeInfo().Assembly);
            Aac.Source = ImageSource.FromResource("FieldServiceApp.Resources.Images.survey2.png",
                typeof(ImageResourceExtension).GetTypeInfo().Assembly);
            Aad.Source = ImageSource.FromResource("FieldServiceApp.Resources.Images.survey3a.png",
                typeof(ImageResourceExtension).GetTypeInfo().Assembly);
            Aae.Source = ImageSource.FromResource("FieldServiceApp.Resources.Images.survey4.png",
                typeof(ImageResourceExtension).GetTypeInfo().Assembly);

        }

        public void Ae(object sender, EventArgs e)
        {
            _qo = 5;

            Aaa.Source = ImageSource.FromResource("FieldServiceApp.Resources.Images.survey0.png",
                typeof(ImageResourceExtension).GetTypeInfo().Assembly);
            Aab.Source = ImageSource.FromResource("FieldServiceApp.Resources.Images.survey1.png",
                typeof(ImageResourceExtension).GetTypeInfo().Assembly);
            Aac.Source = ImageSource.FromResource("FieldServiceApp.Resources.Images.survey2.png",
                typeof(ImageResourceExtension).GetTypeInfo().Assembly);
            Aad.Source = ImageSource.FromResource("FieldServiceApp.Resources.Images.survey3.png",
                typeof(ImageResourceExtension).GetTypeInfo().Assembly);
            Aae.Source = ImageSource.FromResource("FieldServiceApp.Resources.Images.survey4a.png",
                typeof(ImageResourceExtension).GetTypeInfo().Assembly);

        }

        public void Ba(object sender, EventArgs e)
        {
            _qt = 1;

            Bba.Source = ImageSource.FromResource("FieldServiceApp.Resources.Images.survey0a.png",
                typeof(ImageResourceExtension).GetTypeInfo().Assembly);
            Bbb.Source = ImageSource.FromResource("FieldServiceApp.Resources.Images.survey1.png",
                typeof(ImageResourceExtension).GetTypeInfo().Assembly);
            Bbc.Source = ImageSource.FromResource("FieldServiceApp.Resources.Images.survey2.png",
                typeof(ImageResourceExtension).GetTypeInfo().Assembly);
            Bbd.Source = ImageSource.FromResource("FieldServiceApp.Resources.Images.survey3.png",
                typeof(ImageResourceExtension).GetTypeInfo().Assembly);
            Bbe.Source = ImageSource.FromResource("FieldServiceApp.Resources.Images.survey4.png",
                typeof(ImageResourceExtension).GetTypeInfo().Assembly);
        }

        public void Bb(object sender, EventArgs e)
        {
            _qt = 2;

            Bba.Source = ImageSource.FromResource("FieldServiceApp.Resources.Images.survey0.png",
                typeof(ImageResourceExtension).GetTypeInfo().Assembly);
            Bbb.Source = ImageSource.FromResource("FieldServiceApp.Resources.Images.survey1a.png",
                typeof(ImageResourceExtension).GetTypeInfo().Assembly);
            Bbc.Source = ImageSource.FromResource("FieldServiceApp.Resources.Images.survey2.png",
                typeof(ImageResourceExtension).GetTypeInfo().Assembly);
            Bbd.Source = ImageSource.FromResource("FieldServiceApp.Resources.Images.survey3.png",
                typeof(ImageResourceExtension).GetTypeInfo().Assembly);
            Bbe.Source = ImageSource.FromResource("FieldServiceApp.Resources.Images.survey4.png",
                typeof(ImageResourceExtension).GetTypeInfo().Assembly);

        }

        public void Bc(object sender, EventArgs e)
        {
            _qt = 3;

            Bba.Source = ImageSource.FromResource("FieldServiceApp.Resources.Images.survey0.png",
                typeof(ImageResourceExtension).GetTypeInfo().Assembly);
            Bbb.Source = ImageSource.FromResource("FieldServiceApp.Resources.Images.survey1.png",
                typeof(ImageResourceExtension).GetTypeInfo().Assembly);
            Bbc.Source = ImageSource.FromResource("FieldServiceApp.Resources.Images.survey2a.png",
                typeof(ImageResourceExtension).GetTypeInfo().Assembly);
            Bbd.Source = ImageSource.FromResource("FieldServiceApp.Resources.Images.survey3.png",
                typeof(ImageResourceExtension).GetTypeInfo().Assembly);
            Bbe.Source = ImageSource.FromResource("FieldServiceApp.Resources.Images.survey4.png",
                typeof(ImageResourceExtension).GetTypeInfo().Assembly);

        }

        public void Bd(object sender, EventArgs e)
        {
            _qt = 4;

            Bba.Source = ImageSource.FromResource("FieldServiceApp.Resources.Images.survey0.png",
                typeof(ImageResourceExtension).GetTypeInfo().Assembly);
            Bbb.Source = ImageSource.FromResource("FieldServiceApp.Resources.Images.survey1.png",
                typeof(ImageResourceExtension).GetTypeInfo().Assembly);
            Bbc.Source = ImageSource.FromResource("FieldServiceApp.Resources.Images.survey2.png",
                typeof(ImageResourceExtension).GetTypeInfo().Assembly);
            Bbd.Source = ImageSource.FromResource("FieldServiceApp.Resources.Images.survey3a.png",
                typeof(ImageResourceExtension).GetTypeInfo().Assembly);
            Bbe.Source = ImageSource.FromResource("FieldServiceApp.Resources.Images.survey4.png",
                typeof(ImageResourceExtension).GetTypeInfo().Assembly);

        }

        public void Be(object sender, EventArgs e)
        {
            _qt = 5;

            Bba.Source = ImageSource.FromResource("FieldServiceApp.Resources.Images.survey0.png",
                typeof(ImageResourceExtension).GetTypeInfo().Assembly);
            Bbb.Source = ImageSource.FromResource("FieldServiceApp.Resources.Images.survey1.png",
                typeof(ImageResourceExtension).GetTypeInfo().Assembly);
            Bbc.Source = ImageSource.FromResource("FieldServiceApp.Resources.Images.survey2.png",
                typeof(ImageResourceExtension).GetTypeInfo().Assembly);
            Bbd.Source = ImageSource.FromResource("FieldServiceApp.Resources.Images.survey3.png",
                typeof(ImageResourceExtension).GetTypeInfo().Assembly);
            Bbe.Source = ImageSource.FromResource("FieldServiceApp.Resources.Images.survey4a.png",
                typeof(ImageResourceExtension).GetTypeInfo().Assembly);

        }

        public void Ca(object sender, EventArgs e)
        {
            _qthr = 1;

            Cca.Source = ImageSource.FromResource("FieldServiceApp.Resources.Images.survey0a.png",
                typeof(ImageResourceExtension).GetTypeInfo().Assembly);
            Ccb.Source = ImageSource.FromResource("FieldServiceApp.Resources.Images.survey1.png",
                typeof(ImageResourceExtension).GetTypeInfo().Assembly);
            Ccc.Source = ImageSource.FromResource("FieldServiceApp.Resources.Images.survey2.png",
                typeof(ImageResourceExtension).GetTypeInfo().Assembly);
            Ccd.Source = ImageSource.FromResource("FieldServiceApp.Resources.Images.survey3.png",
                typeof(ImageResourceExtension).GetTypeInfo().Assembly);
            Cce.Source = ImageSource.FromResource("FieldServiceApp.Resources.Images.survey4.png",
                typeof(ImageResourceExtension).GetTypeInfo().Assembly);
        }

        public void Cb(object sender, EventArgs e)
        {
            _qthr = 2;

            Cca.Source = ImageSource.FromResource("FieldServiceApp.Resources.Images.survey0.png",
                typeof(ImageResourceExtension).GetTypeInfo().Assembly);
            Ccb.Source = ImageSource.FromResource("FieldServiceApp.Resources.Images.survey1a.png",
                typeof(ImageResourceExtension).GetTypeInfo().Assembly);
            Ccc.Source = ImageSource.FromResource("FieldServiceApp.Resources.Images.survey2.png",
                typeof(ImageResourceExtension).GetTypeInfo().Assembly);
            Ccd.Source = ImageSource.FromResource("FieldServiceApp.Resources.Images.survey3.png",
                typeof(ImageResourceExtension).GetTypeInfo().Assembly);
            Cce.Source = ImageSource.FromResource("FieldServiceApp.Resources.Images.survey4.png",
                typeof(ImageResourceExtension).GetTypeInfo().Assembly);
        }

        public void Cc(object sender, EventArgs e)
        {
            _qthr = 3;

            Cca.Source = ImageSource.FromResource("FieldServiceApp.Resources.Images.survey0.png",
                typeof(ImageResourceExtension).GetTypeInfo().Assembly);
            Ccb.Source = ImageSource.FromResource("FieldServiceApp.Resources.Images.survey1.png",
                typeof(ImageResourceExtension).GetTypeInfo().Assembly);
            Ccc.Source = ImageSource.FromResource("FieldServiceApp.Resources.Images.survey2a.png",
                typeof(ImageResourceExtension).GetTypeInfo().Assembly);
            Ccd.Source = ImageSource.FromResource("FieldServiceApp.Resources.Images.survey3.png",
                typeof(ImageResourceExtension).GetTypeInfo().Assembly);
            Cce.Source = ImageSource.FromResource("FieldServiceApp.Resources.Images.survey4.png",
                typeof(ImageResourceExtension).GetTypeInfo().Assembly);
        }

        public void Cd(object sender, EventArgs e)
        {
            _qthr = 4;

            Cca.Source = ImageSource.FromResource("FieldServiceApp.Resources.Images.survey0.png",
                typeof(ImageResourceExtension).GetTypeInfo().Assembly);
            Ccb.Source = ImageSource.FromResource("FieldServiceApp.Resources.Images.survey1.png",
                typeof(ImageResourceExtension).GetTypeInfo().Assembly);
            Ccc.Source = ImageSource.FromResource("FieldServiceApp.Resources.Images.survey2.png",
                typeof(ImageResourceExtension).GetTypeInfo().Assembly);
            Ccd.Source = ImageSource.FromResource("FieldServiceApp.Resources.Images.survey3a.png",
                typeof(ImageResourceExtension).GetTypeInfo().Assembly);
            Cce.Source = ImageSource.FromResource("FieldServiceApp.Resources.Images.survey4.png",
                typeof(ImageResourceExtension).GetTypeInfo().Assembly);
        }

        public void Ce(object sender, EventArgs e)
        {
            _qthr = 5;

            Cca.Source = ImageSource.FromResource("FieldServiceApp.Resources.Images.survey0.png",
                typeof(ImageResourceExtension).GetTypeInfo().Assembly);
            Ccb.Source = ImageSource.FromResource("FieldServiceApp.Resources.Images.survey1.png",
                typeof(ImageResourceExtension).GetTypeInfo().Assembly);
            Ccc.Source = ImageSource.FromResource("FieldServiceApp.Resources.Images.survey2.png",
                typeof(ImageResourceExtension).GetTypeInfo().Assembly);
            Ccd.Source = ImageSource.FromResource("FieldServiceApp.Resources.Images.survey3.png",
                typeof(ImageResourceExtension).GetTypeInfo().Assembly);
            Cce.Source = ImageSource.FromResource("FieldServiceApp.Resources.Images.survey4a.png",
                typeof(ImageResourceExtension).GetTypeInfo().Assembly);
        }

        public void Da(object sender, EventArgs e)
        {
            _qf = 1;

            Dda.Source = ImageSource.FromResource("FieldServiceApp.Resources.Images.survey0a.png",
                typeof(ImageResourceExtension).GetTypeInfo().Assembly);
            Ddb.Source = ImageSource.FromResource("FieldServiceApp.Resources.Images.survey1.png",
                typeof(ImageResourceExtension).GetTypeInfo().Assembly);
            Ddc.Source = ImageSource.FromResource("FieldServiceApp.Resources.Images.survey2.png",
                typeof(ImageResourceExtension).GetTypeInfo().Assembly);
            Ddd.Source = ImageSource.FromResource("FieldServiceApp.Resources.Images.survey3.png",
                typeof(ImageResourceExtension).GetTypeInfo().Assembly);
            Dde.Source = ImageSource.FromResource("FieldServiceApp.Resources.Images.survey4.png",
                typeof(ImageResourceExtension).GetTypeInfo().Assembly);
        }
    }
}
