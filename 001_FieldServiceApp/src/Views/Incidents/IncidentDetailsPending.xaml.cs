/*
 * Provides the Xamarin.Forms panel that moves an incident that is in progress into the Pending
 * state. The constructor binds the incident view model, shows its stored pending reason, and locks
 * the reason and description inputs unless the status is "In Progress". Tapping the reason makes a
 * one-shot "PendingReason" subscription, then opens a popup listing reasons read from a local
 * SQLite table; the reply updates the label. PendIncident validates the inputs, stamps status,
 * time and location fields, then stores and uploads on a background task behind an overlay driven
 * by the shared RootPageViewModel. Forward and back taps swap the incident's side panel.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using FieldServiceApp.Helpers;
using FieldServiceApp.Helpers.Sqlite.SqlClasses;
using FieldServiceApp.Helpers.Sqlite.SqlModels.BusinessObjects.Lookup;
using FieldServiceApp.Models;
using FieldServiceApp.Models.ViewModels;
using FieldServiceApp.Views.PopupViews;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FieldServiceApp.Views.Incidents
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class IncidentDetailsPending : ContentView
    {
        /// <summary>
        /// The same object is the binding context, so XAML bindings and these handlers read and
        /// write one shared incident.
        /// </summary>
        private readonly IncidentViewModel _incident;

        public IncidentDetailsPending(IncidentViewModel incident)
        {
            InitializeComponent();

            BindingContext = _incident = incident;

            SetText();
            SetTextColor();
            
            // Any other status, including one already pended, leaves both inputs read-only.
            if (_incident.Status != "In Progress")
            {
                PendingReason.IsEnabled = false;
                PendingDescription.IsEnabled = false;
            }

            //IF IPAD INTERFACE
            if (Device.Idiom == TargetIdiom.Tablet)
                SetControls();
        }

        #region INTERFACE CONTROLS

        /// <summary>
        /// Runs only on tablets: shortens the label text, resizes fonts and makes both navigation
        /// buttons 35 by 35 units.
        /// </summary>
        private void SetControls()
        {
            PendLabel.Text = "PEND";
            PendLabel.FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label));
            PendPickerLabel.FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label));

            btnBack.WidthRequest = 35;
            btnBack.HeightRequest = 35;
            BtnForward.WidthRequest = 35;
            BtnForward.HeightRequest = 35;
        }

        private void SetText()
        {
            // A null or empty reason shows placeholder text instead of a value.
            PendingReason.Text = string.IsNullOrEmpty(_incident.PendingReason) ? "Select pending reason..." : _incident.PendingReason;
        }

        private void SetTextColor()
        {
            // Keep this in step with SetText: grey marks the placeholder, dark blue a chosen
            // reason.
            PendingReason.TextColor = string.IsNullOrEmpty(_incident.PendingReason) ? Color.DimGray : Color.FromHex("#142846");
        }

        #endregion

        #region EVENTS
        
        /// <summary>
        /// Validation runs before any state change, so a missing field returns with the incident
        /// untouched; the finally block still clears the overlay in that case.
        /// </summary>
        private async void PendIncident(object sender, EventArgs e)
        {
            try
            {
                //Check if we have all needed fields
                if (!CheckPendingReason())
                    return;

                if (!CheckPendingDescription())
                    return;
                
                //set status
                SetIncidentStatus();

                //Show Activity Indicator
                SetActivityIndicator(true, "Pending th Incident...");

                //Set Geo Location
                var location = await GeoLocations.GetGeoLocation();

                // Coordinates use the service's CsmCulture so the decimal separator matches the
                // other stored values; a null location passes null for both fields.
                _incident.Incident.SetFieldInformation(location?.Longitude.ToString(CultureInfo.GetCultureInfo(StaticData.ActiveServiceInfo.CsmCulture)), "ActivityLongitude");
                _incident.Incident.SetFieldInformation(location?.Latitude.ToString(CultureInfo.GetCultureInfo(StaticData.ActiveServiceInfo.CsmCulture)), "ActivityLatitude");

                var tokenSource = new CancellationTokenSource();

                // Create a task object associated with a private token source.
                var task = Task.Run(() =>
                {
                    //Resolve Incidents
                    _incident.StoreAndUploadIncident();

                }, tokenSource.Token);
                
                // With a single task, WhenAny always returns that task, so this branch runs once
                // the upload ends; Wait then throws an AggregateException if the upload failed.
                if (await Task.WhenAny(task) == task)
                {
                    task.Wait();
                    Helpers.Display.DisplayMessage("Pending", $"The call has been successfully suspended", "OK");
                }

                tokenSource.Cancel();
                task.Wait(tokenSource.Token);
            }
            catch (Exception ex)
            {
                // For an AggregateException from Wait, InnerException is the upload error; an
                // exception with no inner one shows an empty error text.
                Helpers.Display.DisplayMessage("Pending failed..", $"Something has gone wrong while pending the incident.\n\nError:\n{ex.InnerException}", "OK");
            }
            finally
            {
                //Disable Activity Indicator
                SetActivityIndicator(false, string.Empty);
            }
        }

        /// <summary>
        /// Shows or hides the overlay, spinner and message on the app-wide singleton as one unit.
        /// </summary>
        private static void SetActivityIndicator(bool enabled, string message)
        {
            RootPageViewModel.Instance.ActivityVisible = enabled;
            RootPageViewModel.Instance.OverlayVisible = enabled;
            RootPageViewModel.Instance.MessageVisible = enabled;
            RootPageViewModel.Instance.MessageValue = message;
        }

        /// <summary>
        /// Sets the review deadline to one day from now, formatted with CsmCulture.
        /// </summary>
        private void SetIncidentStatus()
        {
            //Set Incident Information
            Helpers.FieldItemEditor.SetFieldInformation("ReviewByDeadline", DateTime.Now.AddDays(1).ToString(CultureInfo.GetCultureInfo(StaticData.ActiveServiceInfo.CsmCulture)), _incident.Incident.Fields);

            //Change Status
            _incident.Status = "Pending";

            //Store Pending reason
            _incident.PendingReason = PendingReason.Text;

            //Set Date Time Pend
            _incident.Incident.SetFieldInformation(DateTime.Now.ToString(CultureInfo.GetCultureInfo(StaticData.ActiveServiceInfo.CsmCulture)), "Stat_DateTimePend");
            // End-of-work time is stamped with the pend time; the two DateTime.Now calls can
            // differ slightly.
            _incident.Incident.SetFieldInformation(DateTime.Now.ToString(CultureInfo.GetCultureInfo(StaticData.ActiveServiceInfo.CsmCulture)), "Stat_DateTimeEndWork");

            //Apply Status and update incident
            _incident.SetStatus();

            // Status was just set to "Pending", so this returns only if SetStatus changed it back
            // to "In Progress".
            if (_incident.Status == "In Progress") return;

            PendingReason.IsEnabled = false;
            PendingDescription.IsEnabled = false;
        }

        public void PendingReason_Tapped(object sender, EventArgs e)
        {
            if (_incident.Status != "In Progress") return;

            // One-shot handler: after the first reply it stores the reason, refreshes the label
            // and unsubscribes.
            MessagingCenter.Subscribe<string>(this, "PendingReason", (messageSender) =>
            {
                _incident.PendingReason = messageSender;
                SetText();
                SetTextColor();

                MessagingCenter.Unsubscribe<string>(this, "PendingReason");
            });



            // Only the reason text of each row is kept; the "PendingReason" key given to the popup
            // must match the subscription above.
            var reasons = new SqlBusinessObject().GetTable<IncidentPendingReason>().ConvertAll(x => x.PendingReason);

            RootPageViewModel.Instance.PopupVisible = true;
            RootPageViewModel.Instance.PopupScreen = new ResolutionPopUp(reasons, "PendingReason");
        }

        /// <summary>
        /// Checks the view model, not the label, so the placeholder text never counts as a reason.
        /// </summary>
        private bool CheckPendingReason()
        {
            if (!string.IsNullOrEmpty(_incident.PendingReason))
                return true;

            //Custom Message
            Helpers.Display.DisplayMessage("Missing Pending reason", "Please select reason for pending.", "OK");
            return false;
        }

        /// <summary>
        /// The description is only read here; a missing one shows a message and stops the pend.
        /// </summary>
        private bool CheckPendingDescription()
        {
            if (!string.IsNullOrEmpty(_incident.PendingDescription))
                return true;
            
            //Custom Message
            Helpers.Display.DisplayMessage("Missing Pending Description", "Please provide description for pending.", "OK");
            return false;
        }

        private void Forward_OnTapped(object sender, EventArgs e)
        {
            // Replaces the side panel with a new resolve view for the same incident.
            _incident.SidePanel = new IncidentDetailsResolve(_incident);
        }
        
        private void Back_OnTapped(object sender, EventArgs e)
        {
            // Replaces the side panel with a new initial view for the same incident.
            _incident.SidePanel = new IncidentDetailsInitial(_incident);
        }

        #endregion
    }
}
