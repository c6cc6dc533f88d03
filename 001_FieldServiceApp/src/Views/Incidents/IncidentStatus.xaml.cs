/*
 * Builds a view bound to the given incident view model. On phones it narrows the icon area to 60
 * and drops three labels to the small named font size. Its home tap handler hands a new main
 * screen to the shared root page view model.
 */
using System;
using FieldServiceApp.Models.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FieldServiceApp.Views.Incidents
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class IncidentStatus : ContentView
    {
        public IncidentStatus(IncidentViewModel incidentViewModel)
        {
            InitializeComponent();
            BindingContext = incidentViewModel;
            

            // Any other idiom skips this step and keeps the controls' existing sizes.
            if (Device.Idiom == TargetIdiom.Phone)
            {
                SetControls();
            }
        }

        private void SetControls()
        {
            IconLayout.WidthRequest = 60;
            IconLayout.MinimumWidthRequest = 60;

            HomeLabel.FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label));
            IncidentLabel.FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label));
            IncidentIdLabel.FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label));
        }

        private void HomeTapped(object sender, EventArgs e)
        {
            // Each tap builds a fresh MainScreen rather than reusing an earlier one.
            RootPageViewModel.Instance.ParentPage = new MainScreen();
        }
    }
}
