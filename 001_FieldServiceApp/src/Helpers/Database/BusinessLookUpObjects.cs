/*
 * Downloads lookup tables from the Lannevia searches API into local SQLite tables, one business
 * object at a time, while updating a shared progress percentage shown on the root page.
 * GetLookupObjects stores the caller's list and progress share in fields, then GetObjectsLookup
 * reads them. For each object, the local table is reset first. The code then finds the object's ID
 * from the cached summary and its record-ID field from the cached schema. A first search collects
 * matching record IDs, and follow-up searches in small batches fetch the chosen fields for those
 * records, which are stored through SqlBusinessObject.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FieldServiceApp.Helpers.Sqlite.SqlClasses;
using FieldServiceApp.Helpers.Sqlite.SqlModels.BusinessObjects;
using FieldServiceApp.Helpers.Swagger.Client;
using FieldServiceApp.Helpers.Swagger.Model;
using FieldServiceApp.Models.ViewModels;

namespace FieldServiceApp.Helpers.Database
{
    public class BusinessLookUpObjects
    {
        /// <summary>
        /// Set by GetLookupObjects and read by GetObjectsLookup, so the two calls must happen in
        /// that order.
        /// </summary>
        private List<LanneviaBusinessObject> _businessObjects;
        private readonly SqlBusinessObject _sqlBusinessObject = new SqlBusinessObject();
        /// <summary>
        /// A double so that the progress division stays floating point even though _dbBasicsNumber
        /// and the counts are ints.
        /// </summary>
        private const double Iterations = 1d;
        private int _dbBasicsNumber;
        /// <summary>
        /// Returns true when every object was processed, and false after showing an error dialog on
        /// the first API, SQLite or other exception.
        /// </summary>
        public bool GetLookupObjects(List<LanneviaBusinessObject> businessObjects, int dbBasicsNumber)
        {
            RootPageViewModel.Instance.MessageValue = "Downloading Lookup Tables...";
            _dbBasicsNumber = dbBasicsNumber;
            _businessObjects = businessObjects;
            return (GetObjectsLookup());
        }
        private bool GetObjectsLookup()
        {
            try
            {
                foreach (var businessObject in _businessObjects)
                {
                    // The table is dropped and re-created before any download, so a rerun starts
                    // from an empty table rather than merging with old rows.
                    businessObject.DropTable();
                    businessObject.Initialize();
                    SqlSummaries summaries = new SqlSummaries();
                    var summary = summaries.GetLanneviaSummaryByName(businessObject.Name);
                    var busObId = summary.BusObId;
                    // Objects whose summary has no BusObId are skipped without error.
                    if (!string.IsNullOrEmpty(busObId))
                    {
                        SqlSchemaResponse sqlSchemaResponse = new SqlSchemaResponse();
                        var schemaResponse = sqlSchemaResponse.GetSchemaResponseByBusObId(busObId);
                        // Without a cached schema there is no FirstRecIdField to filter on, so the
                        // object is skipped.
                        if (schemaResponse != null)
                        {
                            // This first search uses only the object's own filters, returns up to
                            // 50000 hits without all fields, and serves to collect the record IDs
                            // read below.
                            var searchResultsRequest = new SearchResultsRequest
                            {
                                BusObId = busObId,
                                Filters = businessObject.CreateSearchFilter(),
                                IncludeAllFields = false,
                                PageSize = 50000,
                                IncludeSchema = false
                            };
                            SearchResultsResponse searchResponse = LanneviaConnector.LanneviaSearchesApi.Instance.SearchesGetSearchResultsAdHocV1(searchResultsRequest, false);

                            if (searchResponse != null && searchResponse.BusinessObjects.Any())

                            {
                                int i = 0;
                                List<string> fieldNames = businessObject.GetFields();
                                // The batch filter list starts from the object's base filters, and
                                // an "eq" filter on the record-ID field is appended for each hit.
                                List<FilterInfo> filterInfoList = businessObject.CreateSearchFilter();
                                foreach (ReadResponse readResponse in searchResponse.BusinessObjects)
                                {
                                    filterInfoList.Add(new FilterInfo
                                    {
                                        FieldId = schemaResponse.FirstRecIdField,
                                        Operator = "eq",
                                        Value = readResponse.BusObRecId
                                    });
                                    i++;

                                    // The count includes the base filters, so with 2 base filters
                                    // each batch carries 8 record IDs. The check on i flushes the
                                    // last partial batch.
                                    if (filterInfoList.Count >= 10 || i == searchResponse.BusinessObjects.Count)
                                    {
                                        var readRequest = new SearchResultsRequest
                                        {
                                            IncludeAllFields = false,
                                            Fields = fieldNames,
                                            BusObId = readResponse.BusObId,
                                            Filters = filterInfoList
                                        };

                                        // The batch read asks only for the fields named by
                                        // GetFields.
                                        var readResults = LanneviaConnector.LanneviaSearchesApi.Instance.SearchesGetSearchResultsAdHocV1(readRequest, false);
                                        if (readResults.BusinessObjects.Any())
                                        {
                                            foreach (var lookupRecord in readResults.BusinessObjects)
                                            {
                                                var sqlModel = businessObject.CreateSqlModel(lookupRecord);
                                                _sqlBusinessObject.StoreOrUpdateLanneviaObject(sqlModel);
                                                // Each stored record adds its share of the object's
                                                // portion. For example, dbBasicsNumber 30, 3 objects
                                                // and 100 hits gives 30/1/3/100 = 0.1 per record, so
                                                // one object adds 10 in total.
                                                DatabaseSetup.ProgressValue += _dbBasicsNumber / Iterations / _businessObjects.Count / searchResponse.BusinessObjects.Count;
                                                RootPageViewModel.Instance.ProgressValue = string.Format("Total Progress: {0:0.00}%", DatabaseSetup.ProgressValue);
                                            }
                                        }

                                        // The list is reset to the base filters so that the next
                                        // batch does not repeat record IDs already read.
                                        filterInfoList = businessObject.CreateSearchFilter();
                                    }
                                }
                            }
                        }

                    }
                }
            }
            catch (ApiException ex)
            {
                Display.DisplayMessage("Error downloading Lookup Table", "Error: " + ex.Message, "OK");
                return (false);
            }
            catch (SQLite.SQLiteException ex)
            {
                Display.DisplayMessage("Error storing Lookup Table", "Error: " + ex.Message, "OK");
                return (false);
            }
            catch (Exception ex)
            {
                Display.DisplayMessage("Error with Lookup Table", "Error: " + ex.Message, "OK");
                return (false);
            }
            return (true);
        }
    }
}
