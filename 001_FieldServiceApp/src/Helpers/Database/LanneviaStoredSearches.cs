using FieldServiceApp.Helpers.LanneviaConnector;
using FieldServiceApp.Helpers.Sqlite.SqlClasses;
using FieldServiceApp.Helpers.Swagger.Model;
using FieldServiceApp.Models.LanneviaBusinessObjects;
using FieldServiceApp.Models.ViewModels;

namespace FieldServiceApp.Helpers.Database
{
    public class LanneviaStoredSearches
    {
        private int _dbBasicsNumber;

        /// <summary>
        /// Downloads all the saved stored searches on the server that are associated with the given BusObjId
        /// </summary>
        /// <param name="incident">Incident class parameter is passed in to determine which stored searches to download</param>
        public void SetupLanneviaSearches(Incident incident, int dbBasicsNumber)
        {
            RootPageViewModel.Instance.MessageValue = "Downloading stored searches...";
            _dbBasicsNumber = dbBasicsNumber;
            // Erase the previous search folders.
            // After each sync, all search folders change and each has a unique id on Lannevia.
            // Clean out any search folders that do not have the correct ids
            // found in the new download.
            SqlDbBase.Instance.DatabaseConnection.DropTable<SearchFolder>();
            // The table is recreated empty before the download, so if the download throws, no
            // folders remain until the next sync.
            SqlDbBase.Instance.DatabaseConnection.CreateTable<SearchFolder>();

            var sqlSummary = new SqlSummaries();
            // The lookup uses the runtime type name of the incident, so a subclass is matched by
            // its own name, not "Incident".
            var sumBo = sqlSummary.GetLanneviaSummaryByName(incident.GetType().Name);

            var search = LanneviaSearchesApi.Instance.SearchesGetSearchItemsByAssociationV1(sumBo.BusObId, true);

            var sqlBo = new SqlBusinessObject();
            sqlBo.StoreOrUpdateLanneviaObject(search.Root);

            // Each call adds this step's share to the overall progress, shown with two decimals,
            // e.g. 12.5 becomes "12.50%".
            DatabaseSetup.ProgressValue += _dbBasicsNumber;
            RootPageViewModel.Instance.ProgressValue = $"Total Progress: {DatabaseSetup.ProgressValue:0.00}%";
        }
    }
}
