/*
 * Shows the journal entries and service call activities linked to one parent business record, and
 * opens them for viewing or adds a new note. The constructor binds a JournalsViewModel and starts
 * a background load. The load gathers related records for each journal group summary and for the
 * activity summary, turns them into JournalListItem rows and replaces the view model's Journals
 * collection. Selecting a row puts a type-specific detail view into the shared view model's
 * SidePanel. The new-entry handler builds a blank note record from a stored template, and the
 * close handler swaps the root page back to the record's main screen.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using FieldServiceApp.Helpers;
using FieldServiceApp.Helpers.Sqlite.SqlClasses;
using FieldServiceApp.Helpers.Swagger.Model;
using FieldServiceApp.Models;
using FieldServiceApp.Models.ViewModels;
using FieldServiceApp.Models.Journals;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FieldServiceApp.Views.Journal
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class JournalList : ContentView
    {
        /// <summary>
        /// The parent record whose journals are listed; its BusObRecId is the parent key for every
        /// related-record query, and it is passed on to each detail view.
        /// </summary>
        private readonly ReadResponse _readResponse;
        /// <summary>
        /// Shared view model whose SidePanel property receives the detail and new-note views.
        /// </summary>
        private readonly ViewModelBase _viewModelBase;
        /// <summary>
        /// Same object as BindingContext, kept typed so the loader can assign Journals.
        /// </summary>
        private readonly JournalsViewModel _instance;

        public JournalList(ReadResponse readResponse, ViewModelBase viewModelBase)
        {
            InitializeComponent();
            BindingContext = _instance = new JournalsViewModel(readResponse, viewModelBase, readResponse.BusObRecId);
            _readResponse = readResponse;
            _viewModelBase = viewModelBase;
            // Async void is started without being awaited, so the constructor returns at once and
            // the list fills in when the background query finishes.
            GetJournals();
        }

        private async void GetJournals()
        {
            try
            {
                using (var tokenSource = new CancellationTokenSource())
                {
                    // Filled only inside the background task and read only after that task has
                    // been awaited, so it is never touched from two threads at once.
                    var journalsList = new List<JournalListItem>();
                    var task = Task.Run(() =>
                    {
                        // Each group summary under the journal summary stands for one journal
                        // record type, and related records are fetched separately for each type.
                        var summaries = new SqlSummaries().GetLanneviaSummaryByName("Journal");
                        foreach (var summary in summaries.GroupSummaries)
                        {
                            var relatedBusinessResponses = new SqlRelatedBusinessObject()
                                    .GetRelatedBusinessObjectsListByParentBusObRecIdAndBusObId(_readResponse.BusObRecId, summary.BusObId);
                            if (relatedBusinessResponses != null && relatedBusinessResponses.Any())
                            {
                                journalsList.AddRange(CreateJournalListItem(relatedBusinessResponses));
                            }
                        }

                        //Add Service Call Activity
                        var activitySummary = new SqlSummaries().GetLanneviaSummaryByName("ServiceCallActivity");
                        var relatedActivityResponses = new SqlRelatedBusinessObject()
                            .GetRelatedBusinessObjectsListByParentBusObRecIdAndBusObId(_readResponse.BusObRecId, activitySummary.BusObId);
                        if (relatedActivityResponses != null && relatedActivityResponses.Any())
                        {
                            journalsList.AddRange(CreateActivityListItem(relatedActivityResponses));
                        }
                    }, tokenSource.Token);
                    // WhenAny over a single task finishes when that task finishes, so this awaits
                    // the query. The continuation resumes on the captured context, so the
                    // collection is replaced from the calling thread.
                    if (await Task.WhenAny(task) == task)
                    {
                        _instance.Journals = new ObservableCollection<JournalListItem>(journalsList);
                    }
                    tokenSource.Cancel();
                    task.Wait(tokenSource.Token);
                }
            }
            catch (Exception ex)
            {
                // Any failure during the load ends here and is shown to the user with the
                // exception message, and the list keeps its previous contents.
                Display.DisplayMessage("Journals error", $"Unable to retrieve Journals\n{ex.Message}", "OK");
            }
        }

        /// <summary>
        /// Null responses are dropped. CreatedDateTime is parsed with the culture named in the
        /// active service info, and text that fails to parse becomes default(DateTime) instead of
        /// throwing.
        /// </summary>
        private List<JournalListItem> CreateJournalListItem(IEnumerable<RelatedBusinessResponse> readResponses)
        {
            return readResponses
                .Where(readResponse => readResponse != null)
                .Select(readResponse => new JournalListItem
                {
                    BusObRecID = readResponse.BusObRecId,
                    CreatedBy = readResponse.ReadFieldInformation("CreatedBy"),
                    CreatedDateTime = DateTime.TryParse(readResponse.ReadFieldInformation("CreatedDateTime"), System.Globalization.CultureInfo.GetCultureInfo(StaticData.ActiveServiceInfo.CsmCulture), System.Globalization.DateTimeStyles.None, out var date) ? date : default(DateTime),
                    Details = readResponse.ReadFieldInformation("Details"),
                    JournalTypeName = readResponse.ReadFieldInformation("JournalTypeName")
                })
                .ToList();
        }

        /// <summary>
        /// Activity records carry the date and time in two fields. For example, date text in
        /// yyyy/MM/dd form plus time 1430 is joined as date:1430 and parsed exactly as 14:30 on
        /// that day. A missing or differently shaped part fails the exact match and gives
        /// default(DateTime). Unlike the journal mapper, this one does not skip null entries.
        /// </summary>
        private List<JournalListItem> CreateActivityListItem(IEnumerable<RelatedBusinessResponse> readResponses)
        {
            var journalListItems = new List<JournalListItem>();
            foreach (var readResponse in readResponses)
            {
                journalListItems.Add(new JournalListItem
                {
                    BusObRecID = readResponse.BusObRecId,
                    CreatedBy = readResponse.ReadFieldInformation("Username"),
                    CreatedDateTime = DateTime.TryParseExact($"{readResponse.ReadFieldInformation("ActivityDate")}:{readResponse.ReadFieldInformation("ActivityTime")}", "yyyy/MM/dd:HHmm", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out var date) ? date : default(DateTime),
                    Details = readResponse.ReadFieldInformation("Notes"),
                    JournalTypeName = "Service Call Activity"
                });
            }
            return journalListItems;
        }

        void Handle_ItemSelected(object sender, EventArgs e)
        {
            try
            {
                // Both values fall back to null when nothing, or something other than a
                // JournalListItem, is selected, as happens when the selection is cleared.
                var journalTypeName = ((ListView)sender).SelectedItem is JournalListItem selectedItem
                    ? selectedItem.JournalTypeName
                    : null;
                var busObRecId = ((ListView)sender).SelectedItem is JournalListItem selectedJournal
                    ? selectedJournal.BusObRecID
                    : null;

                if (string.IsNullOrEmpty(journalTypeName) || string.IsNullOrEmpty(busObRecId)) { return; }

                ContentView contentView;
                // The journal type text picks the detail view. Any unrecognised type name falls
                // through to the Note view rather than being ignored.
                switch (journalTypeName)
                {
                    case "Journal - Comment":
                        contentView = new Comment(_readResponse, _viewModelBase, busObRecId);
                        break;
                    case "Journal - Customer Request":
                        contentView = new CustomerRequest(_readResponse, _viewModelBase, busObRecId);
                        break;
                    case "Journal - History":
                        contentView = new History(_readResponse, _viewModelBase, busObRecId);
                        break;
                    case "Journal - Mail History":
                        contentView = new MailHistory(_readResponse, _viewModelBase, busObRecId);
                        break;
                    case "Journal - Note":
                        contentView = new Note(_readResponse, _viewModelBase, busObRecId);
                        break;
                    case "Journal - Queue History":
                        contentView = new QueueHistory(_readResponse, _viewModelBase, busObRecId);
                        break;
                    case "Journal - Remote Support History":
                        contentView = new RemoteSupportHistory(_readResponse, _viewModelBase, busObRecId);
                        break;
                    case "Journal - SLM History":
                        contentView = new SLMHistory(_readResponse, _viewModelBase, busObRecId);
                        break;
                    case "Service Call Activity":
                        contentView = new ServiceCallActivity(_readResponse, _viewModelBase, busObRecId);
                        break;
                    default:
                        contentView = new Note(_readResponse, _viewModelBase, busObRecId);
                        break;
                }

                // Assigning SidePanel is what displays the chosen view.
                _viewModelBase.SidePanel = contentView;
            }
            catch (Exception ex)
            {
                Display.DisplayMessage("Journal Error", $"{ex}", "OK");
            }
        }

        private async void NewJournalEntry(object sender, EventArgs e)
        {
            try
            {
                using (var tokenSource = new CancellationTokenSource())
                {
                    NewJournalViewModel newJournalsBindingModel = null;
                    var task = Task.Run(() =>
                    {
                        //Create a read response that mimics a new journal lannevia object
                        var summary = new SqlSummaries().GetLanneviaSummaryByName("Journal")?.GroupSummaries.SingleOrDefault(x => x.Name == "JournalNote");
                        if (summary == null) return;
                        var schemaResponse = new SqlSchemaResponse().GetSchemaResponseByBusObId(summary.BusObId);
                        var templateResponse = new SqlTemplateResponse().GetTemplateResponseByBusObId(summary.BusObId);

                        // Both the schema and the template must exist in the store. Otherwise
                        // nothing is created and no panel opens.
                        if (schemaResponse == null || templateResponse == null) return;

                        // The new record gets a fresh GUID as its record id and an empty public
                        // id, and it takes its field set from the template.
                        var newReadResponse = new ReadResponse
                        {
                            BusObId = summary.BusObId,
                            BusObRecId = Guid.NewGuid().ToString(),
                            BusObPublicId = string.Empty,
                            Fields = templateResponse.Fields
                        };
                        // SetFieldInformation takes the value first and the field name second. The
                        // type ID field gets the summary's BusObId and the type name field gets
                        // its display name.
                        newReadResponse.SetFieldInformation(summary.BusObId, "JournalTypeID");
                        newReadResponse.SetFieldInformation(summary.DisplayName, "JournalTypeName");

                        newJournalsBindingModel = new NewJournalViewModel(_readResponse, newReadResponse, _viewModelBase);
                    }, tokenSource.Token);
                    // ConfigureAwait(false) lets this continuation run off the UI thread, which is
                    // why the panel change below is marshalled with BeginInvokeOnMainThread. A
                    // null view model means the task returned early, and nothing is shown.
                    if (await Task.WhenAny(task).ConfigureAwait(false) == task && newJournalsBindingModel != null)
                    {
                        Device.BeginInvokeOnMainThread(() => { _viewModelBase.SidePanel = new NewNote(newJournalsBindingModel); });
                    }
                    tokenSource.Cancel();
                    task.Wait(tokenSource.Token);
                }
            }
            catch (Exception ex)
            {
                Display.DisplayMessage("New Journals error", $"Unable to create a new Journal\n{ex.Message}", "OK");
            }

        }

        private void CloseJournalScreen(object sender, EventArgs eventArgs)
        {
            // Closing replaces the root page with the main screen rebuilt for the parent record,
            // so the journal view is discarded rather than popped.
            RootPageViewModel.Instance.ParentPage =
                SelectedObject.Instance.LanneviaObject.SetUpMainScreen(_readResponse.BusObRecId);
        }

        private void Sort_OnTapped(object sender, EventArgs e)
        {
        }
    }
}
