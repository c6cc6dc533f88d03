/*
 * Syncs incident records between the remote Lannevia search and business object APIs and the local
 * SQLite cache, and turns cached records into main-screen list items. A full download (GetObjects
 * with a dbBasicsNumber) builds a status-and-team search, wipes the cached record tables, fetches
 * each hit in full with its related items, and stores a BusinessObjectUpdate timestamp.
 * UpdateObjects needs that stored timestamp: it searches for records assigned to the active user
 * and modified after it, deletes those now in an excluded status, refetches new or changed ones,
 * then stores a fresh timestamp and reloads the main screen on the UI thread. Both download paths
 * share _dbBasicsNumber and advance the global DatabaseSetup.ProgressValue.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Xamarin.Forms;
using SQLite;
using FieldServiceApp.Helpers;
using FieldServiceApp.Helpers.LanneviaConnector;
using FieldServiceApp.Helpers.Database;
using FieldServiceApp.Helpers.Sqlite.SqlClasses;
using FieldServiceApp.Helpers.Sqlite.SqlModels;
using FieldServiceApp.Helpers.Sqlite.SqlModels.BusinessObjects.Lookup;
using FieldServiceApp.Models.LanneviaBusinessObjects.RelatedItems;
using FieldServiceApp.Models.ViewModels;
using static FieldServiceApp.Views.MainScreen;
using FieldServiceApp.Helpers.Swagger.Model;

namespace FieldServiceApp.Models.LanneviaBusinessObjects
{
    public class Incident : LanneviaObjects
    {
        /// <summary>
        /// Shared store used by both download paths to write fetched records and timestamps, and to
        /// look up cached records during updates.
        /// </summary>
        private readonly SqlBusinessObject _businessObject = new SqlBusinessObject();
        /// <summary>
        /// Share of total progress, in percentage points, that one download or update run adds; set
        /// at the start of each run and split across the fetched records.
        /// </summary>
        private int _dbBasicsNumber;

        /// <summary>
        /// Statuses left out of searches and purged from the cache during updates; a new array is
        /// built on each access.
        /// </summary>
        internal string[] StatusExclusion => new[] {"Closed", "Resolved", "Revoked"};

        public string LastModDate => "LastModifiedDateTime";

        /// <summary>
        /// Runs the journal, service call activity and configuration item loaders against one
        /// fetched record; the result is always true and callers ignore it.
        /// </summary>
        internal bool GetRelatedBusinessObjects(ReadResponse readResponse)
        {
            var relatedItemsList = new List<RelatedItems.RelatedItems>
                                   {
                                       new RelatedJournals(),
                                       new RelatedServiceCallActivity(),
                                       new RelatedConfigurationItems()
                                   };

            foreach (var relatedItems in relatedItemsList) relatedItems.GetRelatedItems(readResponse);

            return true;
        }

        /// <summary>
        /// Combines the non-excluded status filters with one filter for records assigned to the
        /// active user and one for records modified after the last sync. The sync time is formatted
        /// in the service's culture. Returns null when the object's schema is not cached; a field
        /// missing from the schema leaves a null FieldId in its filter.
        /// </summary>
        internal SearchResultsResponse CreateSearchResult(Summary summary, BusinessObjectUpdate businessObjectUpdate)
        {
            var schemaResponse = new SqlSchemaResponse().GetSchemaResponseByBusObId(summary.BusObId);
            if (schemaResponse == null) return null;
            var filterList = StatusFilterInfo(schemaResponse, GetStatus(), StatusExclusion, "Status");
            var filterInfo = new FilterInfo
            {
                FieldId = schemaResponse.FieldDefinitions.SingleOrDefault(x => x.Name == "AssignedToID")?.FieldId,
                Operator = "eq",
                Value = StaticData.ActiveUser.RecordId
            };
            filterList.Add(filterInfo);
            var lastUpdateField = schemaResponse.FieldDefinitions.SingleOrDefault(x => x.Name == LastModDate)?.FieldId;
            filterList.Add(new FilterInfo
            {
                FieldId = lastUpdateField,
                Operator = "gt",
                Value = businessObjectUpdate.LastUpdated.ToString(CultureInfo.GetCultureInfo(StaticData.ActiveServiceInfo.CsmCulture))
            });

            var searchResultsRequest = LanneviaSearchesApi.CreateNewDataRequest(summary.BusObId, filterList, false, false);

            return LanneviaSearchesApi.Instance.SearchesGetSearchResultsAdHocV1(searchResultsRequest, false);
        }
        
        /// <summary>
        /// Same search as the timestamped CreateSearchResult but without status filters, so records
        /// that moved to Closed, Resolved or Revoked still come back; ProcessSearchedItems relies
        /// on that to purge them from the cache.
        /// </summary>
        internal SearchResultsResponse UpdateCreateSearchResult(Summary summary, BusinessObjectUpdate businessObjectUpdate)
        {
            var schemaResponse = new SqlSchemaResponse().GetSchemaResponseByBusObId(summary.BusObId);
            if (schemaResponse == null) return null;
            var filterList = new List<FilterInfo>();
            var filterInfo = new FilterInfo
            {
                FieldId = schemaResponse.FieldDefinitions.SingleOrDefault(x => x.Name == "AssignedToID")?.FieldId,
                Operator = "eq",
                Value = StaticData.ActiveUser.RecordId
            };
            filterList.Add(filterInfo);
            var lastUpdateField = schemaResponse.FieldDefinitions.SingleOrDefault(x => x.Name == LastModDate)?.FieldId;
            filterList.Add(new FilterInfo
            {
                FieldId = lastUpdateField,
                Operator = "gt",
                Value = businessObjectUpdate.LastUpdated.ToString(CultureInfo.GetCultureInfo(StaticData.ActiveServiceInfo.CsmCulture))
            });

            var searchResultsRequest = LanneviaSearchesApi.CreateNewDataRequest(summary.BusObId, filterList, false, false);

            return LanneviaSearchesApi.Instance.SearchesGetSearchResultsAdHocV1(searchResultsRequest, false);
        }

        private static IEnumerable<IncidentStatus> GetStatus()
        {
            // A null table read yields an empty list, which in turn produces no status filters.
            return new SqlBusinessObject().GetTable<IncidentStatus>() ?? new List<IncidentStatus>();
        }

        public static MainScreenItemModel CreateListItem(ReadResponse readResponse)
        {
            // A blank Billable reads as No; otherwise bool.Parse accepts only true/false text,
            // ignoring case, and throws on anything else, which CreateIncidentList catches.
            var billable = string.IsNullOrEmpty(readResponse.ReadFieldInformation("Billable")) || !bool.Parse(readResponse.ReadFieldInformation("Billable")) ? "Billable: No" : "Billable: Yes";
            billable = billable + "\n" + readResponse.ReadFieldInformation("Description");
            
            // Matching names are shown once: customer and branch both "Acme" give "Acme", while
            // "Acme" and "North" give "Acme\nNorth".
            var label1 = readResponse.ReadFieldInformation("CustomerName") == readResponse.ReadFieldInformation("BranchName") ? readResponse.ReadFieldInformation("CustomerName") : 
                readResponse.ReadFieldInformation("CustomerName") + "\n" + readResponse.ReadFieldInformation("BranchName");

            // The owner line is added only when the selected category index is above 0 and the
            // record is assigned to someone other than the active user.
            if (SelectedObject.Instance.LanneviaObjectIndex > 0 && readResponse.ReadFieldInformation("AssignedToID") != StaticData.ActiveUser.RecordId) 
                label1 = label1 + "\n\nOwned by:\n" + readResponse.ReadFieldInformation("AssignedTo");
            
            // Label2 falls back to DateTime.MinValue when the SLA deadline is missing or cannot be
            // parsed in the service culture.
            return new MainScreenItemModel
            {
                Label1 = label1,
                Label2 = DateTime.TryParse(readResponse.ReadFieldInformation("SLAResolveByDeadline"), CultureInfo.GetCultureInfo(StaticData.ActiveServiceInfo.CsmCulture), DateTimeStyles.RoundtripKind, out var parsedDate) == false ? new DateTime() : parsedDate,
                Label3 = readResponse.ReadFieldInformation("SubJobID"),
                Label4 = readResponse.BusObPublicId + "\nVersion: " + readResponse.ReadFieldInformation("Version"),
                Label5 = readResponse.ReadFieldInformation("RalletecPriority"),
                Label6 = billable,
                Icon = BusinessObjectStatus.StatusIcon(readResponse.ReadFieldInformation("Status"), "Incident"),
                BusObRecId = readResponse.BusObRecId,
                AssignedToID = readResponse.ReadFieldInformation("AssignedToID"),
                BusObId = readResponse.BusObId,
                Status = readResponse.ReadFieldInformation("Status")
            };
        }

        public override ContentView SetUpMainScreen(string recId)
        {
            var readResponse = new SqlBusinessObject().GetLanneviaBusinessObjectByBusObRecId(recId);
            // Returns null when the record is not in the cache.
            return readResponse != null ? new Views.Incidents.IncidentStatus(new IncidentViewModel(readResponse)) : null;
        }

        /// <summary>
        /// Index 0 shows only records assigned to the active user, and any other index shows all
        /// cached incidents. A missing Incident summary gives an empty list.
        /// </summary>
        public override List<MainScreenItemModel> GetObjects(int selectedIndex)
        {
            // Get BusObId for Incidents
            var summary = new SqlSummaries().GetLanneviaSummaryByName("Incident");
            if (summary == null) return new List<MainScreenItemModel>();
            // ReadResponse holds cached records of every business object type, so rows are
            // narrowed to the incident BusObId.
            var query = SqlDbBase.Instance.DatabaseConnection.Table<ReadResponse>().Where(x => x.BusObId == summary.BusObId).ToList();
            return query == null || !query.Any() ? new List<MainScreenItemModel>() : CreateIncidentList(query, selectedIndex == 0);
        }

        private static List<MainScreenItemModel> CreateIncidentList(IReadOnlyCollection<ReadResponse> tableQuery, bool showOnlyOwnedByActiveUser)
        {
            var result = new List<MainScreenItemModel>();
            // Any exception ends the loop, and the items built before it are still returned.
            try
            {
                if (tableQuery == null || !tableQuery.Any()) return result;
                foreach (var readResponse in tableQuery)
                {
                    var revoked = readResponse.ReadFieldInformation("Revoked");
                    // Only the exact text "True" skips a record; "true" or a blank value keeps it.
                    if (revoked == bool.TrueString) continue;
                    
                    if (showOnlyOwnedByActiveUser && readResponse.ReadFieldInformation("AssignedToID") != StaticData.ActiveUser.RecordId) continue;
                    result.Add(CreateListItem(readResponse));
                }
            }
            catch
            {
                // ignored
            }

            return result.OrderBy(x => x.BusObPublicId).ToList();
        }

        public void GetObjects(Incident incident, int dbBasicsNumber)
        {
            _dbBasicsNumber = dbBasicsNumber;
            // Captured before the search, so records modified during the download are newer than
            // the stored timestamp and are picked up by the next update.
            var updateDateTime = DateTime.Now;
            var currentIncident = 0;

            RootPageViewModel.Instance.MessageValue = "Downloading " + incident.GetType().Name + "s...";

            try
            {
                var summary = new SqlSummaries().GetLanneviaSummaryByName(incident.GetType().Name);
                if (summary == null) return;

                var searchResult = CreateSearchResult(summary);

                // A failed search returns here before any table is dropped, which leaves the
                // existing cache in place. After this point, ReadResponse and
                // RelatedBusinessResponse are dropped and recreated, which clears cached records
                // of every business object type, not only incidents.
                if (searchResult == null) return;
                //refresh tables
                SqlDbBase.Instance.DatabaseConnection.DropTable<ReadResponse>();
                SqlDbBase.Instance.DatabaseConnection.CreateTable<ReadResponse>();
                SqlDbBase.Instance.DatabaseConnection.DropTable<RelatedBusinessResponse>();
                SqlDbBase.Instance.DatabaseConnection.CreateTable<RelatedBusinessResponse>();

                // With no hits the whole share is added at once, because the per-record loop below
                // adds nothing.
                if (!searchResult.BusinessObjects.Any())
                {
                    DatabaseSetup.ProgressValue += _dbBasicsNumber;
                    RootPageViewModel.Instance.ProgressValue = $"Total Progress: {DatabaseSetup.ProgressValue:0.00}%";
                }

                foreach (var readResponse in searchResult.BusinessObjects)
                {
                    var fullBusinessObject = LanneviaBusinessObjectApi.Instance.BusinessObjectGetBusinessObjectByRecIdV1(readResponse.BusObId, readResponse.BusObRecId, false);

                    RootPageViewModel.Instance.MessageValue = $"Downloading {++currentIncident} of {searchResult.BusinessObjects.Count} {incident.GetType().Name}s...";
                    // Each record adds an equal slice, so a share of 20 over 4 records adds 5
                    // each, 20 in total. The slice is added even when the fetch returns null.
                    DatabaseSetup.ProgressValue += _dbBasicsNumber / (double)searchResult.BusinessObjects.Count;
                    RootPageViewModel.Instance.ProgressValue = $"Total Progress: {DatabaseSetup.ProgressValue:0.00}%";

                    if (fullBusinessObject != null)
                    {
                        _businessObject.StoreOrUpdateLanneviaObject(fullBusinessObject);
                        GetRelatedBusinessObjects(fullBusinessObject);
                    }
                }

                // Stored only after the loop completes. If a SQLiteException interrupts the run,
                // any earlier timestamp stays in place.
                _businessObject.StoreOrUpdateLanneviaObject(new BusinessObjectUpdate { BusObId = summary.BusObId, LastUpdated = updateDateTime });
            }
            catch (SQLiteException sqlEx)
            {
                // Only SQLite errors are shown to the user; other exceptions propagate to the
                // caller.
                Display.DisplayMessage("Sql error...", "There was a problem with a Sql table\nIf this keep reoccurring please contact your Lannevia Support\nError:\n" + sqlEx.Message, "OK");
            }
        }

        /// <summary>
        /// Builds the full-download search from one filter per non-excluded status and one filter
        /// per active-user team on AssignedTeamID. A user with no teams gets only the status
        /// filters.
        /// </summary>
        internal SearchResultsResponse CreateSearchResult(Summary summary)
        {
            var teams = StaticData.ActiveUser.Teams;

            var schemaResponse = new SqlSchemaResponse().GetSchemaResponseByBusObId(summary.BusObId);
            if (schemaResponse == null) return null;
            var filterList = StatusFilterInfo(schemaResponse, GetStatus(), StatusExclusion, "Status");
            filterList.AddRange(TeamFilterInfo(schemaResponse, teams, "AssignedTeamID"));

            var searchResultsRequest = LanneviaSearchesApi.CreateNewDataRequest(summary.BusObId, filterList, false, false);

            return LanneviaSearchesApi.Instance.SearchesGetSearchResultsAdHocV1(searchResultsRequest, true);
        }

        public override void UpdateObjects(LanneviaObjects lanneviaObjects, int dbBasicsNumber)
        {
            // Progress restarts at 0 for each update run.
            DatabaseSetup.ProgressValue = 0;
            _dbBasicsNumber = dbBasicsNumber;
            RootPageViewModel.Instance.MessageValue = "Downloading " + lanneviaObjects.GetType().Name + "s...";

            var summary = new SqlSummaries().GetLanneviaSummaryByName(lanneviaObjects.GetType().Name);
            if (summary == null) return;
            var businessObjectUpdate = new SqlBusinessObjectUpdate().GetLastUpdateDateTimeByBusObId(summary.BusObId);
            // Requires a timestamp stored by an earlier download or update. Without one, nothing
            // is fetched and the main screen is not reloaded.
            if (businessObjectUpdate == null) return;
            var searchResult = UpdateCreateSearchResult(summary, businessObjectUpdate);
            if (searchResult == null) return;

            var updateDateTime = DateTime.Now;
            // Besides selecting records to refetch, this call deletes cached records that moved
            // into an excluded status.
            var changedObjects = ProcessSearchedItems(searchResult, businessObjectUpdate);

            if (!changedObjects.Any())
            {
                DatabaseSetup.ProgressValue += _dbBasicsNumber;
                RootPageViewModel.Instance.ProgressValue = $"Total Progress: {DatabaseSetup.ProgressValue:0.00}%";
            }
            else
            {
                GetUpdatedBusinessObjects(changedObjects, searchResult);
            }

            _businessObject.StoreOrUpdateLanneviaObject(new BusinessObjectUpdate { BusObId = summary.BusObId, LastUpdated = updateDateTime });

            Device.BeginInvokeOnMainThread(() =>
            {
                StaticMainScreen.CatPicker_On_IndexChanged(true);
                StaticMainScreen.ViewModel.IsRefreshing = false;
            });
        }
        
        /// <summary>
        /// Fetches each changed record in full, stores it, and loads its related items, reporting
        /// progress as it goes.
        /// </summary>
        private void GetUpdatedBusinessObjects(IReadOnlyCollection<ReadResponse> changedObjects, SearchResultsResponse searchResult)
        {
            var currentIncident = 0;
            foreach (var readResponse in changedObjects)
            {
                var fullBusinessObject = LanneviaBusinessObjectApi.Instance.BusinessObjectGetBusinessObjectByRecIdV1(readResponse.BusObId, readResponse.BusObRecId, false);

                RootPageViewModel.Instance.MessageValue = $"Downloading {++currentIncident} of {changedObjects.Count} {GetType().Name}s...";
                // The slice is divided by the search hit count, not the changed count. With 10
                // hits, 4 changed and a share of 20, each changed record adds 2, so the run adds 8
                // in total.
                DatabaseSetup.ProgressValue += _dbBasicsNumber / (double)searchResult.BusinessObjects.Count;
                RootPageViewModel.Instance.ProgressValue = $"Total Progress: {DatabaseSetup.ProgressValue:0.00}%";

                if (fullBusinessObject != null)
                {
                    _businessObject.StoreOrUpdateLanneviaObject(fullBusinessObject);
                    GetRelatedBusinessObjects(fullBusinessObject);
                }
            }
        }

        /// <summary>
        /// Sorts search hits into deletions and refetches. Hits with an excluded status are removed
        /// from the cache together with their related rows. Uncached hits are returned as new, and
        /// cached ones are returned when their stored LastModifiedDateTime differs from the last
        /// sync time.
        /// </summary>
        private List<ReadResponse> ProcessSearchedItems(SearchResultsResponse searchResultResponse, BusinessObjectUpdate businessObjectUpdate)
        {
            var result = new List<ReadResponse>();
            foreach (var readResponse in searchResultResponse.BusinessObjects)
            {
                // A hit without a Status field yields null, which is not in the exclusion list, so
                // that record is kept.
                if (StatusExclusion.Contains(readResponse.Fields.SingleOrDefault(x => x.Name == "Status")?.Value))
                {
                    SqlDbBase.Instance.DatabaseConnection.Execute("DELETE FROM ReadResponse WHERE BusObRecId = ?", readResponse.BusObRecId);
                    new SqlRelatedBusinessObject().DeleteRelatedBusinessObjectByParentBusObRecId(readResponse.BusObRecId);
                    continue;
                }

                var lanneviaObject = _businessObject.GetLanneviaBusinessObjectByBusObRecId(readResponse.BusObRecId);
                if (lanneviaObject == null)
                {
                    result.Add(readResponse);
                    continue;
                }

                // Parsed with the current culture. A missing or unreadable value becomes
                // DateTime.MinValue, which differs from any real sync time and forces a refetch.
                // SingleOrDefault throws if two fields share the name.
                var parsedDateTime = DateTime.TryParse(lanneviaObject.Fields.SingleOrDefault(x => x.Name == LastModDate)?.Value, out var parsedResult) == false ? new DateTime() : parsedResult;
                if (parsedDateTime != businessObjectUpdate.LastUpdated) result.Add(readResponse);
            }

            return result;
        }
        
        private List<FilterInfo> TeamFilterInfo(SchemaResponse schemaResponse, IEnumerable<Team> teams, string fieldName)
        {
            // Adds one equality filter per team; an unknown field name leaves FieldId null in
            // every filter.
            return teams.Select(team => new FilterInfo
            {
                FieldId = schemaResponse.FieldDefinitions.SingleOrDefault(x => x.Name == fieldName)?.FieldId,
                Operator = "eq",
                Value = team.TeamId
            }).ToList();
        }
        
        private List<FilterInfo> StatusFilterInfo(SchemaResponse schemaResponse, IEnumerable<IncidentStatus> incidentStatuses, string[] exclusionList, string fieldNameSchema)
        {
            // Statuses in the exclusion list are dropped, so Open, Closed and Pending yield
            // filters for Open and Pending only.
            return incidentStatuses.Where(status => !exclusionList.Contains(status.Status)).Select(status => new FilterInfo
            {
                FieldId = schemaResponse.FieldDefinitions.SingleOrDefault(x => x.Name == fieldNameSchema)?.FieldId,
                Operator = "eq",
                Value = status.Status
            }).ToList();
        }
    }
}
