using System;
using System.Collections.Generic;
using FieldServiceApp.Helpers.LanneviaConnector;
using FieldServiceApp.Helpers.Sqlite;
using FieldServiceApp.Helpers.Sqlite.SqlClasses;
using FieldServiceApp.Helpers.Sqlite.SqlModels;
using FieldServiceApp.Helpers.Sqlite.SqlModels.BusinessObjects.Lookup;
using FieldServiceApp.Helpers.Sqlite.SqlModels.BusinessObjects.Major;
using FieldServiceApp.Helpers.Swagger.Client;
using FieldServiceApp.Helpers.Swagger.Model;
using FieldServiceApp.Models.ViewModels;

namespace FieldServiceApp.Helpers.Database
{
    /// <summary>
    /// Downloads summaries, then templates, then schemas into freshly recreated tables. The later
    /// two steps request one item per summary read in the first step.
    /// </summary>
    public class LanneviaPreRequirements
    {
        /// <summary>
        /// Each of the three steps gets a third of dbBasicsNumber; e.g. 30 gives 10 points per
        /// step.
        /// </summary>
        private const double
            Iterations = 3; // 3 complete downloads that depend on each other. Request Summaries. Request Objects By Summary

        private readonly SqlBusinessObject _sqlBusinessObject = new SqlBusinessObject();
        private List<Summary> _summaries;
        /// <summary>
        /// Summaries plus their group sub-summaries. The templates and schemas steps succeed only
        /// when they store exactly this many rows.
        /// </summary>
        private int _count;
        private int _dbBasicsNumber;

        /// <summary>
        /// Initiates the process to get the Lannevia Summaries, Templates, and Schemas of an Incident Object
        /// </summary>
        /// <returns>[bool] Returns True if all three methods returns True. False otherwise</returns>
        public bool GetPreRequirements(int dbBasicsNumber)
        {
            RootPageViewModel.Instance.MessageValue = "Downloading database basics...";
            _dbBasicsNumber = dbBasicsNumber;
            // Evaluation stops at the first false. The templates and schemas steps read
            // _summaries, which only the first step fills.
            return GetBusinessObjectSummary() &&
                   LanneviaBusObjTemplates() &&
                   GetLanneviaSchemas();
        }

        /// <summary>
        /// Does what the name of the method is.
        /// </summary>
        /// <returns>[bool] True if the call to the database was successful. False otherwise</returns>
        private bool GetBusinessObjectSummary()
        {
            try
            {
                var businessObjects = MajorObjects.AllMajorObjects;
                businessObjects.AddRange(LookupObjects.AllLookupObjects);

                _summaries = new List<Summary>();
                var report = 0;
                // The table is recreated before the loop, so a failed run leaves only the
                // summaries stored so far.
                SqlDbBase.Instance.DatabaseConnection.DropTable<Summary>();
                SqlDbBase.Instance.DatabaseConnection.CreateTable<Summary>();
                foreach (var bo in businessObjects)
                    try
                    {
                        // Get the business object via a REST GET call
                        var swaggerBo = LanneviaBusinessObjectApi.Instance.BusinessObjectGetBusinessObjectSummaryByNameV1(bo.Name, false);

                        // Progress is counted before the null check, so skipped objects still
                        // advance it; e.g. 30 / 3 / 20 objects = 0.5 points each.
                        DatabaseSetup.ProgressValue += _dbBasicsNumber / Iterations / businessObjects.Count;
                        RootPageViewModel.Instance.ProgressValue = $"Total Progress: {DatabaseSetup.ProgressValue:0.00}%";

                        // A missing summary shows no message. It keeps report below
                        // businessObjects.Count, so the step still returns false.
                        if (swaggerBo == null)
                            continue;

                        _summaries.Add(swaggerBo);
                        _count++;

                        // Group is nullable; null counts as not a group. Sub-summaries are counted
                        // here because the later steps store one row for each.
                        if (swaggerBo.Group != null &&
                            (bool) swaggerBo.Group)
                            _count += swaggerBo.GroupSummaries.Count; // Count for the sub summaries

                        // report sums what each store call returns. The step succeeds only when
                        // that total equals the number of objects requested.
                        report += _sqlBusinessObject.StoreOrUpdateLanneviaObject(swaggerBo);
                    }
                    catch (ApiException
                        ae)
                    {
                        // for each failure point report the reason
                        Display.DisplayMessage("Error downloading summary", "Error: " + ae.Message, "OK");
                        return false;
                    }
                    catch (SQLite.SQLiteException
                        se)
                    {
                        // for each failure point report the reason
                        Display.DisplayMessage("Error storing summary", "Error: " + se.Message, "OK");
                        return false;
                    }

                return report == businessObjects.Count;
            }
            catch (Exception)
            {
                // Any other exception fails the step without a message.
                return false;
            }
        }

        /// <summary>
        /// Attempts to download all Lannevia Templates
        /// </summary>
        /// <returns>[bool] All templates are downloaded successfully. False otherwise</returns>
        private bool LanneviaBusObjTemplates()
        {
            try
            {
                SqlDbBase.Instance.DatabaseConnection.DropTable<TemplateResponse>();
                SqlDbBase.Instance.DatabaseConnection.CreateTable<TemplateResponse>();
                var report = 0;
                foreach (var busObj in _summaries)
                {
                    var tRequest =
                        LanneviaBusinessObjectApi.CreateTemplateRequest(busObj.BusObId,
                            true,
                            true);
                    TemplateResponse template =
                        LanneviaBusinessObjectApi.Instance.BusinessObjectGetBusinessObjectTemplateV1(tRequest, false);

                    // A single missing template fails the whole step, and schemas are then not
                    // downloaded.
                    if (template == null)
                        return false;

                    // The stored template is tagged with the id and name of the summary it was
                    // requested for.
                    template.BusObId = busObj.BusObId;
                    template.BusObName = busObj.Name;
                    report += _sqlBusinessObject.StoreOrUpdateLanneviaObject(template);
                    // Lookup summaries have group summaries that would not being downloaded above for we must do that seperatly
                    if (busObj.Group != null &&
                        (bool) busObj.Group)
                    {
                        // Each sub-summary adds one template and one progress step, matching its
                        // place in _count.
                        foreach (var subBusObj in busObj.GroupSummaries)
                        {
                            tRequest =
                                LanneviaBusinessObjectApi.CreateTemplateRequest(subBusObj.BusObId,
                                    true,
                                    true);
                            template = LanneviaBusinessObjectApi.Instance.BusinessObjectGetBusinessObjectTemplateV1(
                                tRequest, false);

                            if (template == null)
                                return false;

                            template.BusObId = subBusObj.BusObId;
                            template.BusObName = subBusObj.Name;
                            report += _sqlBusinessObject.StoreOrUpdateLanneviaObject(template);
                            // Each stored template adds share / 3 / _count; e.g. 30 / 3 / 40 =
                            // 0.25 points.
                            DatabaseSetup.ProgressValue += _dbBasicsNumber / Iterations / _count;
                            RootPageViewModel.Instance.ProgressValue = $"Total Progress: {DatabaseSetup.ProgressValue:0.00}%";
                        }
                    }

                    DatabaseSetup.ProgressValue += _dbBasicsNumber / Iterations / _count;
                    RootPageViewModel.Instance.ProgressValue = $"Total Progress: {DatabaseSetup.ProgressValue:0.00}%";
                }

                // Requires one stored row per summary and per sub-summary.
                return _count == report;

            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Downloads all the schemas from the Summaries we see what we need to download.
        /// </summary>
        /// <returns>[bool] True if all schemas are downloaded. False otherwise</returns>
        private bool GetLanneviaSchemas()
        {
            try
            {
                SqlDbBase.Instance.DatabaseConnection.DropTable<SchemaResponse>();
                SqlDbBase.Instance.DatabaseConnection.CreateTable<SchemaResponse>();
                var report = 0;
                // Get the the Lannevia object schema via REST GET Call
                foreach (var busObj in _summaries)
                {
                    var schema =
                        LanneviaBusinessObjectApi.Instance.BusinessObjectGetBusinessObjectSchemaV1(busObj.BusObId, true,
                            false);
                    // A single missing schema fails the whole step.
                    if (schema == null)
                        return false;

                    report += _sqlBusinessObject.StoreOrUpdateLanneviaObject(schema);
                    if (busObj.Group != null
                        && (bool) busObj.Group)
                    {
                        // Lookup summaries have group summaries that would not being downloaded above for we must do that seperatly
                        foreach (var subBusObj in busObj.GroupSummaries)
                        {
                            schema =
                                LanneviaBusinessObjectApi.Instance.BusinessObjectGetBusinessObjectSchemaV1(
                                    subBusObj.BusObId, includeRelationships: true, verbose: false);
                            if (schema == null)
                                return false;

                            report += _sqlBusinessObject.StoreOrUpdateLanneviaObject(schema);
                            DatabaseSetup.ProgressValue += _dbBasicsNumber / Iterations / _count;
                            RootPageViewModel.Instance.ProgressValue = $"Total Progress: {DatabaseSetup.ProgressValue:0.00}%";
                        }
                    }

                    DatabaseSetup.ProgressValue += _dbBasicsNumber/Iterations/ _count;
                    RootPageViewModel.Instance.ProgressValue = $"Total Progress: {DatabaseSetup.ProgressValue:0.00}%";
                }

                // Requires one stored schema per summary and per sub-summary, the same total as
                // the templates step.
                return _count == report;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
