/*
 * Shows a task bar for an incident screen whose click handlers open related views. The journal and
 * asset lists replace the incident view model's side panel, while the customer view opens through
 * the shared root popup.
 */
using System;
using FieldServiceApp.Models.ViewModels;
using FieldServiceApp.Views.Assets;
using FieldServiceApp.Views.Journal;
using FieldServiceApp.Views.PopupViews;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FieldServiceApp.Views.Incidents
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class IncidentsTaskBar : ContentView
    {
        /// <summary>
        /// Passed on to each list it creates, along with its incident.
        /// </summary>
        private readonly IncidentViewModel _incidentFlowModel;
        public IncidentsTaskBar(IncidentViewModel incidentFlowModel)
        {
            InitializeComponent();

            _incidentFlowModel = incidentFlowModel;
        }

        private void Journal_Clicked(object sender, EventArgs e)
        {
            // Each click builds a new list, so the previous side-panel view is replaced, not
            // reused.
            _incidentFlowModel.SidePanel = new JournalList(_incidentFlowModel.Incident, _incidentFlowModel);
        }
        private void Customer_Clicked(object sender, EventArgs e)
        {
            // The popup is shown through the root page's single shared instance, not through this
            // view model.
            RootPageViewModel.Instance.PopupVisible = true;
            RootPageViewModel.Instance.PopupScreen = new CustomerPopup(_incidentFlowModel.Incident);
        }
        private void Asset_OnButtonTapped(object sender, EventArgs e)
        {
            _incidentFlowModel.SidePanel = new AssetList(_incidentFlowModel.Incident, _incidentFlowModel);
        }
    }
}
