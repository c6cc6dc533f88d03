/*
 * Lets the user write a new journal note for the parent record held in the view model, then
 * uploads it and keeps a local copy. The constructor binds the view model, loads quick-journal
 * templates from the local SQLite table on a background task, fills the priority picker, and
 * stamps creator and owner fields from the active user. Saving first validates priority and
 * details. It then builds a related-save request on a worker task, uploads it, and reads back the
 * created record, or builds a local record when the upload returns null, before storing it.
 * Whatever the outcome, the overlay is hidden, the service user is logged out and the view closes.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading;
using System.Threading.Tasks;
using FFImageLoading.Svg.Forms;
using FieldServiceApp.Controls;
using FieldServiceApp.Helpers;
using FieldServiceApp.Helpers.LanneviaConnector;
using FieldServiceApp.Helpers.Sqlite.SqlClasses;
using FieldServiceApp.Helpers.Sqlite.SqlModels.BusinessObjects.Lookup;
using FieldServiceApp.Models;
using FieldServiceApp.Models.Enum;
using FieldServiceApp.Models.Journals;
using static FieldServiceApp.Models.StaticData;
using FieldServiceApp.Models.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FieldServiceApp.Views.Journal
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NewNote : ContentView
    {
        /// <summary>
        /// Shared view model, also the BindingContext; every handler reads and writes the journal
        /// through it, so bound controls see the same values.
        /// </summary>
        private readonly NewJournalViewModel _instance;

        public NewNote(NewJournalViewModel newJournalViewModel)
        {
            InitializeComponent();
            BindingContext = _instance = newJournalViewModel;
            // SetQuickJournals is async void and not awaited, so construction continues while the
            // table loads; SetPriority and PopulateFields both need _instance assigned first, and
            // PopulateFields needs ReadResponse to be non-null.
            SetQuickJournals();
            SetPriority();
            PopulateFields();
        }
        private async void SetQuickJournals()
        {
            try
            {
                var journals = new ObservableCollection<QuickJournals>();
                using (var ctSource = new CancellationTokenSource())
                {
                    var task = Task.Run(() =>
                    {
                        // Replaces the captured collection inside the lambda; the UI reads it only
                        // after the task has been awaited, so it sees the loaded rows.
                        journals = new ObservableCollection<QuickJournals>(new SqlDbBase().DatabaseConnection.Table<QuickJournals>().ToList());
                    }, ctSource.Token);
                    // WhenAny over a single task completes with that same task, so this branch
                    // runs once the load finishes; ConfigureAwait(false) lets the rest run off the
                    // UI thread.
                    if (await Task.WhenAny(task).ConfigureAwait(false) == task)
                    {
                        // Awaiting the finished task rethrows any load exception into the catch
                        // below, which WhenAny alone would not do.
                        await task;
                        // Picker properties are set on the main thread because the continuation
                        // may be on a thread-pool thread.
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            QuickEntry.Title = "Select Quick Journal";
                            QuickEntry.ItemDisplayBinding = new Binding("QuickJournal");
                            QuickEntry.ItemsSource = journals;
                        });
                    }
                }
            }
            catch (Exception e)
            {
                Display.DisplayMessage("Quick Journal error", "Unable to load Quick Journals.\n" + e.Message, "OK");
            }
        }

        private void SetPriority()
        {
            Priority.Title = "Select Priority...";
            // Items are the strings from JournalPriority.List, so an existing priority is selected
            // only if it equals one of those strings.
            Priority.ItemsSource = new ObservableCollection<string>(JournalPriority.List);
            try
            {
                if (!string.IsNullOrEmpty(_instance.Priority))
                {
                    Priority.SelectedItem = _instance.Priority;
                }

            }
            catch
            {
            }
        }

        private void On_PriorityChanged(object sender, EventArgs e)
        {

            // SelectedIndex is -1 when nothing is chosen, where SelectedItem would be null and
            // ToString would throw.
            if (Priority.SelectedIndex >= 0)
            {
                _instance.Priority = Priority.SelectedItem.ToString();
            }
        }

        private async void BtnSaveJournal(object sender, EventArgs eventArgs)
        {
            // Validation runs before the overlay is shown, so a failed check only shows its dialog
            // and leaves the view open.
            if (!CheckValues()) return;
            try
            {
                using (var ctSource = new CancellationTokenSource())
                {
                    var task = Task.Run(() =>
                    {
                        //start activity indicator
                        SetActivityIndicator(true, "Uploading new journal...");
                        //need to set the parentTypeId and ParentRecId
                        _instance.ParentTypeID = _instance.ReadResponse.BusObId;
                        _instance.ParentRecID = _instance.ReadResponse.BusObRecId;
                        //create the relatedBusObRequest request
                        var relatedBusObRequest = new Helpers.Swagger.Model.RelatedSaveRequest()
                        {
                            Fields = _instance.Journal.Fields,
                            RelationshipId = _instance.RelationshipId,
                            BusObId = _instance.Journal.BusObId,
                            ParentBusObId = _instance.ReadResponse.BusObId,
                            ParentBusObPublicId = _instance.ReadResponse.BusObPublicId,
                            ParentBusObRecId = _instance.ReadResponse.BusObRecId,
                            CacheKey = null,
                            CacheScope = null,
                            Persist = true
                        };
                        //upload the new journal
                        var response = new LanneviaUpload().ManualRelatedBusinessObjectUpload(UploadType.New, relatedBusObRequest, "Journal");
                        // read back the created journal, or build a local one from the template when there was no response
                        Helpers.Swagger.Model.ReadResponse bo;
                        // With no upload response, a record is built from the template fields with
                        // a fresh GUID as its record id, so the journal is still stored locally.
                        if (response == null)
                        {
                            bo = new Helpers.Swagger.Model.ReadResponse()
                            {
                                BusObId = _instance.Journal.BusObId,
                                BusObRecId = Guid.NewGuid().ToString(),
                                Fields = _instance.Journal.Fields
                            };
                        }
                        else
                        {
                            // Otherwise the server copy is fetched by the record id the upload
                            // returned, so the local store holds what the server saved.
                            bo = LanneviaBusinessObjectApi.Instance.BusinessObjectGetBusinessObjectByRecIdV1(
                                _instance.Journal.BusObId,
                                response.BusObRecId,
                                false);
                        }

                        //store the returned journal locally
                        if (bo != null)
                            new SqlRelatedBusinessObject().StoreOrUpdateRelatedBusinessObject(_instance.ReadResponse, bo);
                    }, ctSource.Token);

                    if (await Task.WhenAny(task).ConfigureAwait(false) != task)
                    {
                        ctSource.Cancel();
                        task.Wait(ctSource.Token);
                    }
                    // Awaiting the task rethrows upload, read or store exceptions into the catch,
                    // which replaces them with a generic message.
                    await task;
                }
            }
            catch (Exception)
            {
                // The exception details are dropped; the user sees only this fixed text.
                Display.DisplayMessage("Upload failed..", "Failed to upload the new Journal..", "OK");
            }
            finally
            {
                //stop activity indicator
                SetActivityIndicator(false, string.Empty);
                // Logout runs after every save attempt, whether it succeeded or failed.
                LanneviaServiceApi.Instance.ServiceLogoutUserV1(false);
                // Closing is posted to the main thread because the finally block may run on a
                // thread-pool thread after ConfigureAwait(false).
                Device.BeginInvokeOnMainThread(_instance.CloseTapped);
            }

        }

        /// <summary>
        /// Toggles the activity spinner, the overlay and the message together on the shared root
        /// view model; the save calls it once from the worker task and once from the finally block.
        /// </summary>
        private static void SetActivityIndicator(bool enabled, string message)
        {
            RootPageViewModel.Instance.ActivityVisible = enabled;
            RootPageViewModel.Instance.OverlayVisible = enabled;
            RootPageViewModel.Instance.MessageVisible = enabled;
            RootPageViewModel.Instance.MessageValue = message;
        }

        private void PopulateFields()
        {
            // Creator and owner are both set to the active user; the team name and id come from
            // that user's default team.
            _instance.CreatedBy = ActiveUser.ReadFieldInformation("FullName");
            _instance.CreatedByID = ActiveUser.RecordId;
            _instance.OwnedBy = ActiveUser.ReadFieldInformation("FullName");
            _instance.OwnedByID = ActiveUser.RecordId;
            _instance.OwnedByTeam = ActiveUser.ReadFieldInformation("DefaultTeamName");
            _instance.OwnedByTeamID = ActiveUser.ReadFieldInformation("DefaultTeamID");
            _instance.ParentRecID = _instance.ReadResponse.BusObRecId;
            _instance.ParentTypeID = _instance.ReadResponse.BusObId;
            // Local device time, taken when the view is built rather than when it is saved.
            _instance.CreatedDateTime = DateTime.Now;
        }

        /// <summary>
        /// Priority is checked before details, so if both are missing only the priority dialog
        /// appears; each failure shows one dialog and returns false.
        /// </summary>
        private bool CheckValues()
        {
            if (string.IsNullOrEmpty(_instance.Priority))
            {
                Display.DisplayMessage("Priority missing", "Please select the priority", "OK");
                return false;
            }
            if (string.IsNullOrEmpty(_instance.Details))
            {
                Display.DisplayMessage("Details missing", "Please complete the details.", "OK");
                return false;
            }
            return true;
        }

        private async void QuickEntry_OnSelectedIndexChanged(object sender, EventArgs e)
        {
            // Index -1 means the selection was cleared, which is not a template choice.
            if (QuickEntry.SelectedIndex < 0) return;
            var picker = (Picker)sender;
            var quickjournal = (QuickJournals)picker.SelectedItem;
            // Empty details are filled straight from the template; for example, existing text
            // "abc" is replaced only if the user answers Yes, and on No both Details and
            // QuickJournal stay unchanged.
            if (string.IsNullOrEmpty(_instance.Details))
            {
                _instance.Details = quickjournal.Note;
                _instance.QuickJournal = quickjournal.QuickJournal;
            }
            else
            {
                if (!await App.Current.MainPage.DisplayAlert("Warning...", "Are you sure you want to overwrite the current details?", "Yes", "No")) return;
                _instance.Details = quickjournal.Note;
                _instance.QuickJournal = quickjournal.QuickJournal;
            }

        }
    }
}
