/*
 * Shows the first incident details panel, bound to an IncidentViewModel, and lets the user save
 * the incident or move on. Checking the billable box marks the view model as changed. Moving
 * forward checks that flag, offers a save, then replaces the view model's SidePanel with an
 * IncidentDetailsPending view. Saving runs StoreAndUploadIncident on a worker thread and reports
 * any failure in a message.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using FieldServiceApp.Models.ViewModels;

namespace FieldServiceApp.Views.Incidents
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class IncidentDetailsInitial : ContentView
    {
        private CancellationTokenSource _tokenSource;
        private readonly IncidentViewModel _incident;

        public IncidentDetailsInitial(IncidentViewModel incident)
        {
            InitializeComponent();

            // The same view model is both the XAML binding source and the object that the handlers
            // flag and save.
            BindingContext = _incident = incident;
            
            // Only phones get the smaller fonts and the 35-unit forward button; other idioms keep
            // the XAML sizes.
            if (Device.Idiom == TargetIdiom.Phone)
            {
                SetControls();
            }

            // Any toggle of the box, on or off, sets DataChanged.
            BillableCheck.CheckedChanged += (sender, args) => BillableCheck_OnCheckedChanged(BillableCheck, new CheckedChangedEventArgs(BillableCheck.IsChecked));
        }

        private void SetControls()
        {
            InfoLabel.FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label));
            InfoLabel.Text = "INFO";
            PriorityLabel.FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label));
            PriorityButton.FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Button));
            StatusLabel.FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label));
            StatusValue.FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label));
            TimeLabel.FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label));
            TimeValue.FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label));
            OwnedLabel.FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label));
            OwnedValue.FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label));
            OwnedTeamValue.FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label));
            DescriptionLabel.FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label));
            btnForward.WidthRequest = 35;
            btnForward.HeightRequest = 35;
        }
        private async void Forward_OnTapped(object sender, EventArgs e)
        {
            if (_incident.DataChanged)
            {
                // Choosing NO skips the save but still moves forward.
                if (await Application.Current.MainPage.DisplayAlert("Unsaved Changes!", "There are unsaved changes!\nWould you like to save the changes?", "YES", "NO"))
                {
                    // Save_OnClicked returns at its first await, so the panel below is swapped
                    // while the upload may still be running.
                    Save_OnClicked(null, null);
                }
            }
            _incident.SidePanel = new IncidentDetailsPending(_incident);
        }

        private async void Save_OnClicked(object sender, EventArgs e)
        {
            // A fresh source is made for each save; its token only stops Task.Run if it is
            // cancelled before the work starts.
            _tokenSource = new CancellationTokenSource();

            Task saveTask = Task.Run(() =>
            {
                _incident.StoreAndUploadIncident();
            }, _tokenSource.Token);

            // With saveTask as the only argument, WhenAny finishes when the save does and yields
            // saveTask, so this branch follows every finished save. ConfigureAwait(false) lets the
            // rest run off the UI thread.
            if (await Task.WhenAny(saveTask).ConfigureAwait(false) == saveTask)
            {
                if (saveTask.IsFaulted)
                    Helpers.Display.DisplayMessage("Saving failed..", $"Something has gone wrong while saving the incident.\n\nError:\n{saveTask.Exception.InnerException}", "OK");
                return;
            }

            _tokenSource.Cancel();

            saveTask.Wait(_tokenSource.Token);
        }
        private void BillableCheck_OnCheckedChanged(object sender, CheckedChangedEventArgs e)
        {
            _incident.DataChanged = true;
        }
    }
}
