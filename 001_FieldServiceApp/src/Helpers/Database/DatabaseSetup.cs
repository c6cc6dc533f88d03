/*
 * Runs the first full download that fills the local database. It shows the progress overlay,
 * creates the user table and stores the active user. It then runs the prerequisite, lookup,
 * stored-search, time-sheet and business-object downloads in that order, passing each the same
 * weight number. The static ProgressValue is shared: it is reset here and raised by downloaders
 * such as LanneviaTimeSheets. Afterwards it refreshes the main-screen picker, hides the overlay,
 * marks the authenticated user as initialized with app version and build, saves that user and logs
 * out of the service.
 */
using FieldServiceApp.Helpers.LanneviaConnector;
using FieldServiceApp.Helpers.Sqlite;
using FieldServiceApp.Helpers.Sqlite.SqlClasses;
using FieldServiceApp.Helpers.Sqlite.SqlModels.BusinessObjects;
using FieldServiceApp.Helpers.Sqlite.SqlModels.BusinessObjects.Lookup;
using FieldServiceApp.Models;
using FieldServiceApp.Models.LanneviaBusinessObjects;
using FieldServiceApp.Models.ViewModels;
using Xamarin.Essentials;

namespace FieldServiceApp.Helpers.Database
{
    public class DatabaseSetup
    {
        /// <summary>
        /// Shared running percentage. Downloaders add to it and format it into the overlay's
        /// progress text.
        /// </summary>
        public static double ProgressValue = 0.00;
        /// <summary>
        /// Weight handed to each download step. In LanneviaTimeSheets the stored records together
        /// add up to this amount, 20, to ProgressValue.
        /// </summary>
        private int _dbBasicsNumber = 20;


        public bool Initialize(bool enableMessage)
        {
            ProgressValue = 0.00;
            SetScreenMessage(enableMessage);
            SqlDbBase.Instance.DatabaseConnection.CreateTable<Swagger.Model.UserV2>();
            SqlBusinessObject objectDbSetup = new SqlBusinessObject();
            objectDbSetup.StoreOrUpdateLanneviaObject(StaticData.ActiveUser);
            LanneviaPreRequirements lanneviaPreRequired = new LanneviaPreRequirements();
            // When the prerequisites fail, the method returns false right away. The overlay stays
            // visible, DatabaseInitialized is not set and no logout is made.
            if (!lanneviaPreRequired.GetPreRequirements(_dbBasicsNumber)) return false;
            BusinessLookUpObjects lanneviaLookUp = new BusinessLookUpObjects();
            lanneviaLookUp.GetLookupObjects(LookupObjects.AllLookupObjects, _dbBasicsNumber);
            LanneviaStoredSearches lanneviaQuery = new LanneviaStoredSearches();
            lanneviaQuery.SetupLanneviaSearches(new Incident(), _dbBasicsNumber);
            LanneviaTimeSheets lanneviaTimeSheets = new LanneviaTimeSheets();
            lanneviaTimeSheets.GetTimeSheets(_dbBasicsNumber);
            BusinessObjects lanneviaGetBusinessObjects = new BusinessObjects();
            lanneviaGetBusinessObjects.GetBusinessObjects(new Incident(), _dbBasicsNumber);
            // Runs only after every download call has returned. Downloaders such as GetTimeSheets
            // swallow their own errors, so reaching this line does not mean they succeeded.
            Views.MainScreen.StaticMainScreen.CatPicker_On_IndexChanged(false);
            SetScreenMessage(false);
            // The initialized flag, version and build are saved only on this full path, so an
            // early false return leaves the stored user unmarked.
            StaticData.ActiveAuthenticatedUser.DatabaseInitialized = true;
            StaticData.ActiveAuthenticatedUser.Version = VersionTracking.CurrentVersion;
            StaticData.ActiveAuthenticatedUser.Build = VersionTracking.CurrentBuild;
            new SqlPreSetup().StoreOrUpdateAuthenticatedUser(StaticData.ActiveAuthenticatedUser);
            LanneviaServiceApi.Instance.ServiceLogoutUserV1(false);
            return true;
        }

        private static void SetScreenMessage(bool enableMessage)
        {
            RootPageViewModel.Instance.OverlayVisible = enableMessage;
            RootPageViewModel.Instance.ActivityVisible = enableMessage;
            RootPageViewModel.Instance.MessageVisible = enableMessage;
            RootPageViewModel.Instance.ProgressVisible = enableMessage;
            RootPageViewModel.Instance.MessageValue = string.Empty;
            RootPageViewModel.Instance.ProgressValue = string.Empty;
        }
    }
}
