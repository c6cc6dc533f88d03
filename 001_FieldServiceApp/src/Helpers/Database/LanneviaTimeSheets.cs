using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using FieldServiceApp.Helpers.LanneviaConnector;
using FieldServiceApp.Helpers.Sqlite.SqlClasses;
using FieldServiceApp.Helpers.Sqlite.SqlModels;
using FieldServiceApp.Helpers.Sqlite.SqlModels.BusinessObjects;
using FieldServiceApp.Helpers.Sqlite.SqlModels.BusinessObjects.Major;
using FieldServiceApp.Helpers.Swagger.Client;
using FieldServiceApp.Helpers.Swagger.Model;
using FieldServiceApp.Models;
using FieldServiceApp.Models.Enum;
using FieldServiceApp.Models.HelperModel;
using FieldServiceApp.Models.ViewModels;
using SQLite;

namespace FieldServiceApp.Helpers.Database
{
    /// <summary>
    /// Downloads the current user's submitted automated time sheets from the last three months into
    /// SQLite, and later refreshes them incrementally. GetTimeSheets does a full pull: an ad hoc
    /// search lists the matching record ids, then batched searches fetch full fields. It stores
    /// each record, advances DatabaseSetup.ProgressValue, and finally writes a BusinessObjectUpdate
    /// row with the time the download started. UpdateTimeSheets reads that row, asks the server for
    /// the same id list with only the last-modified field, and deletes local rows that are too old
    /// or no longer returned. It then refetches just the new or changed records and writes a fresh
    /// timestamp. Both methods catch API, SQLite and other errors and show a message instead of
    /// throwing.
    /// </summary>
    public class LanneviaTimeSheets
    {
        /// <summary>
        /// Dividing by this double keeps the progress step fractional. For example 20 / 1.0 / 400
        /// records gives 0.05 per record, where integer division would give 0.
        /// </summary>
        private const double Iterations = 1.00;
        private readonly SqlBusinessObject _sqlBusinessObject = new SqlBusinessObject();
        /// <summary>
        /// Progress weight for this step, set by GetTimeSheets from its caller.
        /// </summary>
        private int _dbBasicsNumber;

        public void GetTimeSheets(int dbBasicsNumber)
        {
            _dbBasicsNumber = dbBasicsNumber;
            RootPageViewModel.Instance.MessageValue = "Downloading Time sheets...";

            // Drops and recreates the whole BusinessObjectUpdate table, which clears the
            // last-update rows of every business object, not just time sheets. This runs before
            // the try, so a failure here reaches the caller.
            SqlDbBase.Instance.DatabaseConnection.DropTable<BusinessObjectUpdate>();
            SqlDbBase.Instance.DatabaseConnection.CreateTable<BusinessObjectUpdate>();
            try
            {
                var busObSummary =
                    new SqlSummaries().GetLanneviaSummaryByName(nameof(AutomatedTimesheet));
                // Without a stored summary or schema for the time-sheet object, the method
                // returns. Nothing is downloaded and no update row is written.
                if (busObSummary == null)
                    return;
                var activeUser = StaticData.ActiveUser;
                var schemaResponse = new SqlSchemaResponse().GetSchemaResponseByBusObId(busObSummary.BusObId);
                if (schemaResponse == null)
                    return;

                // The field id is looked up by name in the stored schema. A missing name yields a
                // null FieldId, while two fields with the same name make SingleOrDefault throw,
                // which the general handler catches.
                var whereClause1 = new FilterInfo
                {
                    FieldId = schemaResponse.FieldDefinitions
                        .SingleOrDefault(x => x.Name == nameof(AutomatedTimesheet.Date))?.FieldId,
                    Operator = FilterOperator.gt.ToString()
                };
                // The cutoff is today minus three months, formatted in the configured culture.
                // UpdateTimeSheets uses the same culture when it parses last-modified dates.
                whereClause1.Value = DateTime.Today.AddMonths(-3)
                    .ToString(CultureInfo.GetCultureInfo(StaticData.ActiveServiceInfo.CsmCulture));

                var whereClause2 = new FilterInfo
                {
                    FieldId = schemaResponse.FieldDefinitions
                        .SingleOrDefault(x => x.Name == nameof(AutomatedTimesheet.EmployeeNr))?.FieldId,
                    Operator = FilterOperator.eq.ToString(),
                    Value = activeUser.ReadFieldInformation(nameof(ServiceInfo.EmployeeID))
                };

                var whereClause3 = new FilterInfo
                {
                    FieldId = schemaResponse.FieldDefinitions
                        .SingleOrDefault(x => x.Name == nameof(AutomatedTimesheet.Status))?.FieldId,
                    Operator = FilterOperator.eq.ToString(),
                    Value = "Submitted"
                };

                // This first search asks for no fields and no schema, only record identities. At
                // most 5000 matches are read, because only one page is requested.
                var searchRequest = new SearchResultsRequest
                {
                    IncludeSchema = false,
                    IncludeAllFields = false,
                    BusObId = busObSummary.BusObId,
                    Fields = new List<string>(),
                    Filters = new List<FilterInfo>
                    {
                        whereClause1,
                        whereClause2,
                        whereClause3
                    },
                    PageSize = 5000
                };
                var searchResults = LanneviaSearchesApi.Instance.SearchesGetSearchResultsAdHocV1(searchRequest);

                // If nothing matches, the method returns before writing an update row. With the
                // table just recreated, UpdateTimeSheets will then find no timestamp and do
                // nothing.
                if (searchResults == null || !searchResults.BusinessObjects.Any())
                {
                    return;
                }

                // Initialize prepares the model so GetFields can list the field ids requested in
                // each batch and CreateSqlModel can map each response to a stored row.
                var automatedTimesheet = new AutomatedTimesheet();
                automatedTimesheet.Initialize();
                var filters = new List<FilterInfo>();
                var fields = automatedTimesheet.GetFields();
                var processedCount = 0;
                // The time is taken before any record is fetched. Records changed on the server
                // during the download then carry a later modification time and are picked up by
                // the next UpdateTimeSheets.
                var lastUpdate = DateTime.Now;
                foreach (var lanneviaObject in searchResults.BusinessObjects)
                {
                    // Each listed record adds an equality filter on its record id field. The
                    // filters are collected and sent together as one batch.
                    filters.Add(new FilterInfo
                    {
                        FieldId = schemaResponse.FirstRecIdField,
                        Operator = nameof(FilterOperator.eq),
                        Value = lanneviaObject.BusObRecId
                    });

                    processedCount++;
                    // A batch is sent once 10 filters have been collected or the last record has
                    // been reached. For 23 records that gives batches of 10, 10 and 3.
                    if (filters.Count < 10 && processedCount != searchResults.BusinessObjects.Count) continue;
                    var batchRequest = new SearchResultsRequest
                    {
                        IncludeAllFields = false,
                        Fields = fields,
                        BusObId = lanneviaObject.BusObId,
                        Filters = filters
                    };
                    var batchResults =
                        LanneviaSearchesApi.Instance.SearchesGetSearchResultsAdHocV1(batchRequest, false);

                    // An empty batch clears its filters and moves on, so those ids are not sent
                    // again with the next batch.
                    if (!batchResults.BusinessObjects.Any())
                    {
                        filters.Clear();
                        continue;
                    }
                    foreach (var timesheetResponse in batchResults.BusinessObjects)
                    {
                        var automatedTimesheetModel = automatedTimesheet.CreateSqlModel(timesheetResponse);
                        _sqlBusinessObject.StoreOrUpdateLanneviaObject(automatedTimesheetModel);
                        // Each stored record adds weight / 1.0 / listed count. If every listed
                        // record comes back, the step adds exactly 20; fewer returned records
                        // leave it short of that.
                        DatabaseSetup.ProgressValue +=
                            _dbBasicsNumber /
                            Iterations /
                            searchResults.BusinessObjects.Count;

                        RootPageViewModel.Instance.ProgressValue =
                            $"Total Progress: {DatabaseSetup.ProgressValue:0.00}%";
                    }

                    // The same list object is reused for every batch, so it must be emptied after
                    // each request.
                    filters.Clear();
                }

                // Saves the start time as this object's last update. This is reached only when
                // every batch completed without an exception.
                _sqlBusinessObject.StoreOrUpdateLanneviaObject(new BusinessObjectUpdate
                {
                    BusObId = busObSummary.BusObId,
                    LastUpdated = lastUpdate
                });
            }
            catch (ApiException e)
            {
                Display.DisplayMessage("Error downloading Lookup Table", "Error: " + e.Message, "OK");
            }
            catch (SQLiteException e)
            {
                Display.DisplayMessage("Error storing Lookup Table", "Error: " + e.Message, "OK");
            }
            catch (Exception e)
            {
                Display.DisplayMessage("Error with Lookup Table", "Error: " + e.Message, "OK");
            }
        }

        /// <summary>
        /// Incremental refresh that depends on a BusinessObjectUpdate row left by an earlier
        /// completed download.
        /// </summary>
        public void UpdateTimeSheets()
        {
            try
            {
                var busObSummary =
                    new SqlSummaries().GetLanneviaSummaryByName(nameof(AutomatedTimesheet));
                if (busObSummary == null)
                    return;
                var activeUser = StaticData.ActiveUser;
                // No stored timestamp, for example because GetTimeSheets found no records, means
                // there is nothing to compare against, so the method returns.
                var busObUpdate = new SqlBusinessObjectUpdate().GetLastUpdateDateTimeByBusObId(busObSummary.BusObId);
                if (busObUpdate == null)
                    return;
                var schemaResponse = new SqlSchemaResponse().GetSchemaResponseByBusObId(busObSummary.BusObId);
                if (schemaResponse == null)
                    return;


                var whereClause1 = new FilterInfo
                {
                    FieldId = schemaResponse.FieldDefinitions
                        .SingleOrDefault(x => x.Name == nameof(AutomatedTimesheet.Date))?.FieldId,
                    Operator = FilterOperator.gt.ToString()
                };
                whereClause1.Value = DateTime.Today.AddMonths(-3)
                    .ToString(CultureInfo.GetCultureInfo(StaticData.ActiveServiceInfo.CsmCulture));

                var whereClause2 = new FilterInfo
                {
                    FieldId = schemaResponse.FieldDefinitions
                        .SingleOrDefault(x => x.Name == nameof(AutomatedTimesheet.EmployeeNr))?.FieldId,
                    Operator = FilterOperator.eq.ToString(),
                    Value = activeUser.ReadFieldInformation(nameof(ServiceInfo.EmployeeID))
                };

                var whereClause3 = new FilterInfo
                {
                    FieldId = schemaResponse.FieldDefinitions
                        .SingleOrDefault(x => x.Name == nameof(AutomatedTimesheet.Status))?.FieldId,
                    Operator = FilterOperator.eq.ToString(),
                    Value = "Submitted"
                };

                // Only the last-modified field is requested, which is all the change check below
                // needs.
                var fieldId = schemaResponse.FieldDefinitions
                    .SingleOrDefault(x => x.Name == nameof(AutomatedTimesheet.LastModDateTime))?.FieldId;
                var searchRequest = new SearchResultsRequest
                {
                    IncludeSchema = false,
                    IncludeAllFields = false,
                    BusObId = busObSummary.BusObId,
                    Fields = new List<string>
                    {
                        fieldId
                    },
                    Filters = new List<FilterInfo>
                    {
                        whereClause1,
                        whereClause2,
                        whereClause3
                    },
                    PageSize = 5000
                };
                var searchResults = LanneviaSearchesApi.Instance.SearchesGetSearchResultsAdHocV1(searchRequest);

                if (searchResults == null || !searchResults.BusinessObjects.Any())
                {
                    return;
                }

                // All stored time sheets are loaded before any deletion. Rows deleted in the loop
                // below stay in this list, so the later loop still treats them as already stored.
                var storedTimesheets = SqlDbBase.Instance.DatabaseConnection.Table<AutomatedTimesheet>().ToList();
                var changedTimesheets = new List<ReadResponse>();
                foreach (var item in storedTimesheets)
                {
                    // Local rows older than the three-month cutoff are deleted, and so are rows
                    // the server no longer lists. Duplicate record ids in the server results make
                    // SingleOrDefault throw.
                    if (item.Date < DateTime.Today.AddMonths(-3)) SqlDbBase.Instance.DatabaseConnection.Delete(item);
                    if (searchResults.BusinessObjects.SingleOrDefault(x => x.BusObRecId == item.BusObRecId) == null)
                        SqlDbBase.Instance.DatabaseConnection.Delete(item);
                }

                foreach (var item in searchResults.BusinessObjects)
                {
                    // A record that is not stored locally is always fetched.
                    if (storedTimesheets.SingleOrDefault(x => x.BusObRecId == item.BusObRecId) == null)
                    {
                        changedTimesheets.Add(item);
                    }
                    else
                    {
                        // The last-modified value is parsed with the configured culture. A missing
                        // or unparsable value becomes DateTime.MinValue, which is never later than
                        // the stored timestamp, so that record counts as unchanged.
                        var detected = DateTime.TryParse(
                            item.Fields
                                .SingleOrDefault(x => x.Name == nameof(AutomatedTimesheet.LastModDateTime))?.Value,
                            CultureInfo.GetCultureInfo(StaticData.ActiveServiceInfo.CsmCulture),
                            DateTimeStyles.RoundtripKind,
                            out var timestamp);
                        var updateTimestamp = detected ? timestamp : DateTime.MinValue;
                        // A record is refetched only when its modification time is strictly later
                        // than the previous run's start time.
                        if (updateTimestamp > busObUpdate.LastUpdated) changedTimesheets.Add(item);
                    }
                }

                var automatedTimesheet = new AutomatedTimesheet();
                automatedTimesheet.Initialize();
                var filters = new List<FilterInfo>();
                var fields = automatedTimesheet.GetFields();
                var processedCount = 0;
                var lastUpdate = DateTime.Now;
                // Uses the same batching as GetTimeSheets, ten ids per request plus a final
                // partial batch, but does not update progress.
                foreach (var lanneviaObject in changedTimesheets)
                {
                    filters.Add(new FilterInfo
                    {
                        FieldId = schemaResponse.FirstRecIdField,
                        Operator = nameof(FilterOperator.eq),
                        Value = lanneviaObject.BusObRecId
                    });

                    processedCount++;
                    if (filters.Count < 10 && processedCount != changedTimesheets.Count) continue;
                    var batchRequest = new SearchResultsRequest
                    {
                        IncludeAllFields = false,
                        Fields = fields,
                        BusObId = lanneviaObject.BusObId,
                        Filters = filters
                    };
                    var batchResults =
                        LanneviaSearchesApi.Instance.SearchesGetSearchResultsAdHocV1(batchRequest, false);

                    if (!batchResults.BusinessObjects.Any())
                    {
                        filters.Clear();
                        continue;
                    }
                    foreach (var timesheetResponse in batchResults.BusinessObjects)
                    {
                        var automatedTimesheetModel = automatedTimesheet.CreateSqlModel(timesheetResponse);
                        _sqlBusinessObject.StoreOrUpdateLanneviaObject(automatedTimesheetModel);
                    }

                    filters.Clear();
                }

                // A new timestamp is written even when nothing changed, so the next comparison
                // uses this run's start time.
                _sqlBusinessObject.StoreOrUpdateLanneviaObject(new BusinessObjectUpdate
                {
                    BusObId = busObSummary.BusObId,
                    LastUpdated = lastUpdate
                });
            }
            catch (ApiException e)
            {
                Display.DisplayMessage("Error downloading Lookup Table", "Error: " + e.Message, "OK");
            }
            catch (SQLiteException e)
            {
                Display.DisplayMessage("Error storing Lookup Table", "Error: " + e.Message, "OK");
            }
            catch (Exception e)
            {
                Display.DisplayMessage("Error with Lookup Table", "Error: " + e.Message, "OK");
            }
        }
    }
}
