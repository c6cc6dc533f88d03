/*
 * Shows an incident's resolve panel. Here the user picks five chained resolution codes from
 * popups, fills in job-card and parts data, and completes the incident. Each code tap subscribes
 * to a MessagingCenter string message under a key like "Resolution1" and opens a ResolutionPopUp
 * given the same key and codes read from a SQLite lookup table. On reply, the handler stores the
 * code, clears every later code and refreshes the labels. CompleteIncident validates open tasks,
 * codes and job card, marks the incident resolved, then stores and uploads it off the UI thread
 * before confirming and moving to the customer survey.
 */
using System;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using FieldServiceApp.Helpers;
using FieldServiceApp.Helpers.Sqlite.SqlClasses;
using FieldServiceApp.Helpers.Sqlite.SqlModels.BusinessObjects.Lookup;
using FieldServiceApp.Helpers.Swagger.Model;
using FieldServiceApp.Models;
using FieldServiceApp.Models.ViewModels;
using FieldServiceApp.Views.PopupViews;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;

namespace FieldServiceApp.Views.Incidents
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class IncidentDetailsResolve : ContentView
    {
        /// <summary>
        /// Shared view model: the XAML binds to it and the code handlers mutate it, so both always
        /// see the same codes and status.
        /// </summary>
        readonly FieldServiceApp.Models.ViewModels.IncidentViewModel _incident;

        public IncidentDetailsResolve(FieldServiceApp.Models.ViewModels.IncidentViewModel incident)
        {
            InitializeComponent();
            _incident = incident;

            BindingContext = _incident;
            
            // Only phones get the shorter header text and smaller back button.
            if (Device.Idiom == TargetIdiom.Phone)
            {
                SetControls();
            }
            
            // Both calls only read the current codes, so their order does not matter; they run
            // again after every popup reply.
            SetTextColor();
            
            SetText();

            // The comparison is exact and case-sensitive, so any other status, including null,
            // locks every editor; the tap handlers repeat the same check.
            if (_incident.Status != "In Progress")
            {
                Resolution1.IsEnabled = false;
                Resolution2.IsEnabled = false;
                Resolution3.IsEnabled = false;
                Resolution4.IsEnabled = false;
                Resolution5.IsEnabled = false;
                PartsEditor.IsEnabled = false;
                PartsUsed.IsEnabled = false;
                JobCard.IsEnabled = false;
                CloseDescription.IsEnabled = false;
            }
        }

        private void SetText()
        {
            // A null or empty code shows a placeholder, e.g. ResolutionCode02 == null gives
            // "Select Resolution Code 2".
            Resolution1.Text = string.IsNullOrEmpty(_incident.ResolutionCode01) ? "Select Resolution Code 1" : _incident.ResolutionCode01;
            Resolution2.Text = string.IsNullOrEmpty(_incident.ResolutionCode02) ? "Select Resolution Code 2" : _incident.ResolutionCode02;
            Resolution3.Text = string.IsNullOrEmpty(_incident.ResolutionCode03) ? "Select Resolution Code 3" : _incident.ResolutionCode03;
            Resolution4.Text = string.IsNullOrEmpty(_incident.ResolutionCode04) ? "Select Resolution Code 4" : _incident.ResolutionCode04;
            Resolution5.Text = string.IsNullOrEmpty(_incident.ResolutionCode05) ? "Select Resolution Code 5" : _incident.ResolutionCode05;
        }

        private void SetTextColor()
        {
            // Placeholders are dim gray and chosen codes use a fixed hex colour, matching the text
            // chosen in SetText.
            Resolution1.TextColor = string.IsNullOrEmpty(_incident.ResolutionCode01) ? Color.DimGray : Color.FromHex("#142846");
            Resolution2.TextColor = string.IsNullOrEmpty(_incident.ResolutionCode02) ? Color.DimGray : Color.FromHex("#142846");
            Resolution3.TextColor = string.IsNullOrEmpty(_incident.ResolutionCode03) ? Color.DimGray : Color.FromHex("#142846");
            Resolution4.TextColor = string.IsNullOrEmpty(_incident.ResolutionCode04) ? Color.DimGray : Color.FromHex("#142846");
            Resolution5.TextColor = string.IsNullOrEmpty(_incident.ResolutionCode05) ? Color.DimGray : Color.FromHex("#142846");
        }

        private void SetControls()
        {
            ResolveLabel.Text = "RESOLVE";
            ResolveLabel.FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label));
            BtnBack.WidthRequest = 35;
            BtnBack.HeightRequest = 35;
        }

        public void Resolution1_Tapped(object sender, EventArgs e)
        {
            if (_incident.Status != "In Progress") return;
            
            // The handler is registered before the popup opens so the reply is not missed, and it
            // unsubscribes itself, so one reply is handled per tap.
            MessagingCenter.Subscribe<string>(this, "Resolution1", ((messageSender) =>
            {
                _incident.ResolutionCode01 = messageSender; 
                
                // Clearing later codes keeps the rule that a code is set only when all earlier
                // ones are. For example, re-picking code 1 after codes 1–3 were set leaves codes
                // 2–5 empty, so they show placeholders again.
                _incident.ResolutionCode02 = string.Empty;
                _incident.ResolutionCode03 = string.Empty;
                _incident.ResolutionCode04 = string.Empty;
                _incident.ResolutionCode05 = string.Empty;
                
                SetText();

                SetTextColor();

                MessagingCenter.Unsubscribe<string>(this, "Resolution1");
            }));

            // All rows of the lookup table are offered; the list is not filtered by earlier
            // choices.
            var codes = new SqlBusinessObject().GetTable<ResolutionCodes01>().ConvertAll(x => x.ResolutionCode);
            
            // The popup is shown through the root view model rather than pushed as a page.
            RootPageViewModel.Instance.PopupVisible = true;
            RootPageViewModel.Instance.PopupScreen = new ResolutionPopUp(codes, "Resolution1");
        }
        
        public void Resolution2_Tapped(object sender, EventArgs e)
        {
            if (_incident.Status != "In Progress") return;
            // Code 2 can be picked only after code 1; each later handler adds one more guard of
            // this kind.
            if (string.IsNullOrEmpty(_incident.ResolutionCode01)) return;

            MessagingCenter.Subscribe<string>(this, "Resolution2", ((messageSender) =>
            {
                _incident.ResolutionCode02 = messageSender;
                
                _incident.ResolutionCode03 = string.Empty;
                _incident.ResolutionCode04 = string.Empty;
                _incident.ResolutionCode05 = string.Empty;
                
                SetText();

                SetTextColor();
                
                MessagingCenter.Unsubscribe<string>(this, "Resolution2");
            }));
            
            var codes = new SqlBusinessObject().GetTable<ResolutionCode02>().ConvertAll(x => x.ResolutionCode);
            
            RootPageViewModel.Instance.PopupVisible = true;
            RootPageViewModel.Instance.PopupScreen = new ResolutionPopUp(codes, "Resolution2");
        }
        
        public void Resolution3_Tapped(object sender, EventArgs e)
        {
            if (_incident.Status != "In Progress") return;
            if (string.IsNullOrEmpty(_incident.ResolutionCode01)) return;
            if (string.IsNullOrEmpty(_incident.ResolutionCode02)) return;
            
            MessagingCenter.Subscribe<string>(this, "Resolution3", ((messageSender) =>
            {
                _incident.ResolutionCode03 = messageSender;
                
                _incident.ResolutionCode04 = string.Empty;
                _incident.ResolutionCode05 = string.Empty;
                
                SetText();

                SetTextColor();
                
                MessagingCenter.Unsubscribe<string>(this, "Resolution3");
            }));
            
            var codes = new SqlBusinessObject().GetTable<ResolutionCode03>().ConvertAll(x => x.ResolutionCode);

            RootPageViewModel.Instance.PopupVisible = true;
            RootPageViewModel.Instance.PopupScreen = new ResolutionPopUp(codes, "Resolution3");
        }
        
        public void Resolution4_Tapped(object sender, EventArgs e)
        {
            if (_incident.Status != "In Progress") return;
            if (string.IsNullOrEmpty(_incident.ResolutionCode01)) return;
            if (string.IsNullOrEmpty(_incident.ResolutionCode02)) return;
            if (string.IsNullOrEmpty(_incident.ResolutionCode03)) return;
            
            MessagingCenter.Subscribe<string>(this, "Resolution4", (messageSender) =>
            {
                _incident.ResolutionCode04 = messageSender;
                
                _incident.ResolutionCode05 = string.Empty;
                
                SetText();

                SetTextColor();
                
                MessagingCenter.Unsubscribe<string>(this, "Resolution4");
            });
            
            var codes = new SqlBusinessObject().GetTable<ResolutionCode04>().ConvertAll(x => x.ResolutionCode);

            RootPageViewModel.Instance.PopupVisible = true;
            RootPageViewModel.Instance.PopupScreen = new ResolutionPopUp(codes, "Resolution4");
            
        }
        
        public void Resolution5_Tapped(object sender, EventArgs e)
        {
            if (_incident.Status != "In Progress") return;
            if (string.IsNullOrEmpty(_incident.ResolutionCode01)) return;
            if (string.IsNullOrEmpty(_incident.ResolutionCode02)) return;
            if (string.IsNullOrEmpty(_incident.ResolutionCode03)) return;
            if (string.IsNullOrEmpty(_incident.ResolutionCode04)) return;
            
            MessagingCenter.Subscribe<string>(this, "Resolution5", (messageSender) =>
            {
                // The last code has nothing after it to clear.
                _incident.ResolutionCode05 = messageSender;

                SetText();
                
                SetTextColor();
                
                MessagingCenter.Unsubscribe<string>(this, "Resolution5");
            });
            
            var codes = new SqlBusinessObject().GetTable<ResolutionCode05>().ConvertAll(x => x.ResolutionCode);

            RootPageViewModel.Instance.PopupVisible = true;
            RootPageViewModel.Instance.PopupScreen = new ResolutionPopUp(codes, "Resolution5");
        }

        /// <summary>
        /// Checks run in order (tasks, codes, job card); the first failure shows its own message
        /// and returns before any data changes.
        /// </summary>
        async void CompleteIncident(object sender, EventArgs e)
        {
            try
            {
                if (!CheckTasksDone()) return;
                
                if (!CheckResolutionCodes()) return;

                if (!CheckJobCard()) return;

                // Status and timestamps are set before the location lookup and upload, so the
                // stored incident carries them.
                SetIncidentStatus();

                SetActivityIndicator(true, "Resolving incident...");
                        
                // If no location is returned, the null-conditional operator passes null as both
                // field values.
                var location = await GeoLocations.GetGeoLocation(true);
                // Coordinates are formatted with the service's culture, so in a culture using a
                // decimal comma, 8.5 is written as "8,5".
                _incident.Incident.SetFieldInformation(location?.Longitude.ToString(CultureInfo.GetCultureInfo(StaticData.ActiveServiceInfo.CsmCulture)), "ActivityLongitude", true);
                _incident.Incident.SetFieldInformation(location?.Latitude.ToString(CultureInfo.GetCultureInfo(StaticData.ActiveServiceInfo.CsmCulture)), "ActivityLatitude", true);

                // run in a separate thread
                var cts = new CancellationTokenSource();
                // The save runs on the thread pool so the UI stays responsive while the activity
                // indicator shows.
                var saveTask = Task.Run(() => { _incident.StoreAndUploadIncident(); }, cts.Token);
                // With one task, WhenAny completes exactly when saveTask does, so this branch is
                // always taken. Wait() then rethrows a save failure as an AggregateException,
                // whose InnerException is the original error.
                if (await Task.WhenAny(new []{ saveTask }) == saveTask)
                {
                    saveTask.Wait();
                    // The alert and survey are queued on the main thread, so the code below,
                    // including the finally block, may run before the alert appears.
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        await Application.Current.MainPage.DisplayAlert("Resolved", "The call has been successfully Resolved", "OK");

                        OpenCustomerSurvey();
                    });
                }
                // saveTask has already completed here, so these lines only release the task and
                // token source.
                cts.Cancel();
                saveTask.Wait(cts.Token);
                cts = null;
                saveTask = null;

            }
            catch (Exception ex)
            {
                // Only the inner exception is shown. For an AggregateException from the save this
                // is the real error; exceptions thrown directly, such as from bool.Parse, often
                // have none, so the detail is blank.
                Display.DisplayMessage("Resolving failed..", $"Something has gone wrong while resolving the incident.\n\nError:\n{ex.InnerException}","OK");
            }
            finally
            {
                // Runs on every path, including early validation returns where the indicator was
                // never shown; clearing it then changes nothing visible.
                SetActivityIndicator(false, string.Empty);
            }
        }

        /// <summary>
        /// The four overlay flags always switch together so no part of the busy overlay is left
        /// behind.
        /// </summary>
        private static void SetActivityIndicator(bool enabled, string message)
        {
            RootPageViewModel.Instance.ActivityVisible = enabled;
            RootPageViewModel.Instance.OverlayVisible = enabled;
            RootPageViewModel.Instance.MessageVisible = enabled;
            RootPageViewModel.Instance.MessageValue = message;
        }

        /// <summary>
        /// Non-billable incidents always pass. Billable ones need a job-card number, and if parts
        /// were used, a parts text. For example, Billable with JobcardNumber "123" and PartsUsed
        /// false passes.
        /// </summary>
        private bool CheckJobCard()
        {
            if (!_incident.Billable) return true;
            
            if (string.IsNullOrEmpty(_incident.JobcardNumber))
            {
                Display.DisplayMessage("Job-card Nr. missing", "Please provide valid Job-card Number.", "OK");
                return false;
            }

            if (!_incident.PartsUsed) return true;
            if (!string.IsNullOrEmpty(_incident.Parts)) return true;
            
            Display.DisplayMessage("Parts missing", "Please specify the part(s) used", "OK");
            return false;
        }

        /// <summary>
        /// DateTime.Now is read twice, so the resolved and end-work times can differ by a tick;
        /// both use the service culture's format.
        /// </summary>
        private void SetIncidentStatus()
        {
            _incident.Status = "Resolved";
            _incident.Incident.SetFieldInformation(DateTime.Now.ToString(CultureInfo.GetCultureInfo(StaticData.ActiveServiceInfo.CsmCulture)), "Stat_DateTimeResolved", true);
            _incident.Incident.SetFieldInformation(DateTime.Now.ToString(CultureInfo.GetCultureInfo(StaticData.ActiveServiceInfo.CsmCulture)), "Stat_DateTimeEndWork", true);
            _incident.SetStatus();
        }

        /// <summary>
        /// Codes are checked in order and only the first missing one is reported, matching the
        /// order in which the tap handlers allow them to be filled.
        /// </summary>
        private bool CheckResolutionCodes()
        {
            if (string.IsNullOrEmpty(_incident.ResolutionCode01))
            {
                Display.DisplayMessage("Resolution code 1 missing", "Please provide resolution code 1", "OK");
                return false;
            }
            
            if (string.IsNullOrEmpty(_incident.ResolutionCode02))
            {
                Display.DisplayMessage("Resolution code 2 missing", "Please provide resolution code 2", "OK");
                return false;
            }
            
            if (string.IsNullOrEmpty(_incident.ResolutionCode03))
            {
                Display.DisplayMessage("Resolution code 3 missing", "Please provide resolution code 3", "OK");
                return false;
            }
            
            if (string.IsNullOrEmpty(_incident.ResolutionCode04))
            {
                Display.DisplayMessage("Resolution code 4 missing", "Please provide resolution code 4", "OK");
                return false;
            }
            
            if (string.IsNullOrEmpty(_incident.ResolutionCode05))
            {
                Display.DisplayMessage("Resolution code 5 missing", "Please provide resolution code 5", "OK");
                return false;
            }

            return true;
        }

        private static void OpenCustomerSurvey()
        {
            // Replaces the root's parent page, which leaves this resolve view.
            RootPageViewModel.Instance.ParentPage = new IncidentDetailsCustomerSurvey();
        }

        private bool CheckTasksDone()
        {
            // A missing or empty HasNoOpenTasks field passes. "False" in any letter case blocks.
            // Text that bool.Parse cannot read, such as "yes", throws a FormatException, which
            // CompleteIncident catches.
            if (!string.IsNullOrEmpty(FieldItemEditor.ReadFieldInformation("HasNoOpenTasks", _incident.Incident.Fields)) && 
                !bool.Parse(FieldItemEditor.ReadFieldInformation("HasNoOpenTasks", _incident.Incident.Fields)))
            {
                // The alert is queued on the main thread and not awaited, so the method returns
                // false immediately.
                Device.BeginInvokeOnMainThread(async () => 
                    await Application.Current.MainPage.DisplayAlert("Open Tasks...",
                    "You cannot resolve this incident as there are still open tasks.\nPlease refresh the incidents and try again or wait until all tasks are completed.", 
                    "OK"));
                return false;
            }

            return true;
        }

        private void Back_OnTapped(object sender, EventArgs e)
        {
            // Going back swaps the side panel to the pending view, which gets the same view model,
            // so code choices made here stay on it.
            _incident.SidePanel = new IncidentDetailsPending(_incident);
        }
    }
}
