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
using FieldServiceApp.Models.LanneviaBusinessObjects;
using FieldServiceApp.Models.ViewModels;
using Newtonsoft.Json;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FieldServiceApp.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Events : ContentView
    {
        /// <summary>
        /// Day first with a 24-hour clock; used for every event date shown in the list.
        /// </summary>
        private const string Format = "dd-MM-yyyy HH:mm";
        private readonly CancellationTokenSource _tokenSource = new CancellationTokenSource();
        private readonly ObservableCollection<EventsHeaderModel> _eventHeaders = new ObservableCollection<EventsHeaderModel>();

        /// <summary>
        /// Header dates are fixed when the view is built, so a view kept open past midnight keeps
        /// the old grouping.
        /// </summary>
        private readonly EventsHeaderModel _today = new EventsHeaderModel { Date = DateTime.Today };
        private readonly EventsHeaderModel _tomorrow = new EventsHeaderModel { Date = DateTime.Today.AddDays(1) };
        private readonly EventsHeaderModel _futureDate = new EventsHeaderModel { Date = DateTime.Today.AddDays(2) };
        /// <summary>
        /// Holds every incident that is not today, tomorrow or later, including those with a
        /// missing or unparsable deadline, so its yesterday date only labels the group.
        /// </summary>
        private readonly EventsHeaderModel _overDueDate = new EventsHeaderModel { Date = DateTime.Today.AddDays(-1) };

        public DateTime SystemDate = DateTime.Now;
        public Events()
        {
            InitializeComponent();
            GetData();
        }

        public async void GetData()
        {
            try
            {
                var longTask = Task.Run(() =>
                {
                    IncidentEvent(new Incident());
                }, _tokenSource.Token);

                // With a single task, WhenAny completes when that task does, faulted or not.
                // ConfigureAwait(false) can resume off the UI thread, hence the marshal below.
                if (await Task.WhenAny(longTask).ConfigureAwait(false) == longTask)
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        // Adding order sets display order, with overdue last. The groups were
                        // already filled on the background task.
                        _eventHeaders.Add(_today);
                        _eventHeaders.Add(_tomorrow);
                        _eventHeaders.Add(_futureDate);
                        _eventHeaders.Add(_overDueDate);

                        EventsList.ItemsSource = _eventHeaders;
                        EventsList.HasUnevenRows = true;
                    });
                }

                _tokenSource.Cancel();
                longTask.Wait(_tokenSource.Token);
            }
            catch
            {
            }
        }

        public void IncidentEvent(Incident incident)
        {
            // The empty Incident only supplies its type name for the summary lookup; with no
            // summary the headers are still shown, empty.
            var incidentSummary = new SqlSummaries().GetLanneviaSummaryByName(incident.GetType().Name);
            if (incidentSummary == null)
            {
                return;
            }

            var incidentRecords = SqlDbBase.Instance.DatabaseConnection.Table<ReadResponse>()
                .Where(x => x.BusObId == incidentSummary.BusObId)
                .ToList();

            if (incidentRecords == null || !incidentRecords.Any())
            {
                return;
            }

            foreach (var item in incidentRecords)
            {
                var bo = CreateReadResponse(item);

                // SingleOrDefault throws if a record holds the same field name twice, which ends
                // the whole load.
                var assignedToId = bo.Fields.SingleOrDefault(x => x.Name == "AssignedToID")?.Value;
                // Only incidents assigned to the signed-in user become events.
                if (assignedToId == StaticData.ActiveUser.RecordId)
                {
                    var hasDeadline = DateTime.TryParse(bo.Fields.OrderBy(x => x.Name == "SLAResolveByDeadline")
                        .SingleOrDefault(x => x.Name == "SLAResolveByDeadline")?.Value, out var dt);

                    // When parsing fails, dt is DateTime.MinValue and skips every dated branch, so
                    // it is shown as "01-01-0001 00:00".
                    if (hasDeadline && dt.Date == SystemDate.Date)
                    {
                        _today.Add(CreateIncidentEventModel(bo, dt));
                        continue;
                    }

                    if (hasDeadline && dt.Date == SystemDate.Date.AddDays(1))
                    {
                        _tomorrow.Add(CreateIncidentEventModel(bo, dt));
                        continue;
                    }

                    if (hasDeadline && dt.Date > SystemDate.Date.AddDays(1))
                    {
                        _futureDate.Add(CreateIncidentEventModel(bo, dt));
                        continue;
                    }

                    _overDueDate.Add(CreateIncidentEventModel(bo, dt));
                }
            }
        }

        private EventsModel CreateIncidentEventModel(ReadResponse readResponse, DateTime dateTime)
        {
            return new EventsModel
            {
                Header = "Incident",
                Label1 = "Customer Name:",
                Title = readResponse.ReadFieldInformation("CustomerDisplayName"),
                Label2 = "Description:",
                Description = readResponse.ReadFieldInformation("Description"),
                Label3 = "Location:",
                Location = readResponse.ReadFieldInformation("Address"),
                Label4 = "Priority:",
                Type = readResponse.ReadFieldInformation("RalletecPriority"),
                Label5 = "Date:",
                Date = dateTime.ToString(Format),
                BusObId = readResponse.BusObId,
                BusObRecId = readResponse.BusObRecId
            };
        }

        private static ReadResponse CreateReadResponse(ReadResponse item)
        {
            return new ReadResponse
            {
                BusObRecId = item.BusObRecId,
                BusObId = item.BusObId,
                BusObPublicId = item.BusObPublicId,
                Fields = !string.IsNullOrEmpty(item.FieldString) ? JsonConvert.DeserializeObject<List<FieldTemplateItem>>(item.FieldString) : new List<FieldTemplateItem>()
            };
        }

        void Handle_ItemSelected(object sender, EventArgs eventArgs)
        {
            // With no selection, a null record id is passed and the not-found message is shown
            // when nothing is returned.
            ContentView result = new Incident().SetUpMainScreen((EventsList.SelectedItem as EventsModel)?.BusObRecId);
            if (result != null)
            {
                RootPageViewModel.Instance.ParentPage = result;
            }
            else
            {
                Display.DisplayMessage("Record not found",
                        "Unable to retrieve the record.\nPlease refresh your database and try again.", "OK");
            }
        }
    }
}
