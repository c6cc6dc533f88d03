/*
 * Shows whether the device is online, opens the side menu when home is tapped, and checks on
 * creation whether the user's local database must be built or rebuilt for the running app. The
 * constructor keeps one connectivity handler alive and runs it once at once. If setup is needed,
 * CheckNewInstallation asks the user, then StartDatabaseUpdate deletes and reinitialises the
 * database. If the user declines or setup fails, the app returns to Login; if it succeeds, the
 * root page becomes MainScreen. Each change to internet access starts an automatic upload sync on
 * a background thread.
 */
using FieldServiceApp.Helpers;
using FieldServiceApp.Helpers.Database;
using FieldServiceApp.Helpers.Sqlite.SqlClasses;
using FieldServiceApp.Models;
using FieldServiceApp.Models.ViewModels;
using FieldServiceApp.Views.SignIn;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FieldServiceApp.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Toolbar : ContentView
    {
        /// <summary>
        /// Holds the most recently built toolbar, so the next constructor can unhook that toolbar's
        /// connectivity handler.
        /// </summary>
        public static Toolbar Instance { get; private set; }
        public readonly ToolBarBindingModel ToolBarBindingModel;

        public Toolbar()
        {
            InitializeComponent();
            BindingContext = ToolBarBindingModel = new ToolBarBindingModel();
            // Without this, every new toolbar would add another handler to the static event, and
            // older toolbars would stay referenced and keep syncing.
            if (Instance != null) Connectivity.ConnectivityChanged -= Instance.Connectivity_ConnectivityChanged;
            Instance = this;

            Connectivity.ConnectivityChanged += Connectivity_ConnectivityChanged;

            // Runs the handler with the current state so the status text is filled in straight
            // away; if online, this also starts a sync.
            Connectivity_ConnectivityChanged(new object(), new ConnectivityChangedEventArgs(Connectivity.NetworkAccess, Connectivity.ConnectionProfiles));

            // Setup is needed when the database was never initialised, or when the stored version
            // or build differs from the running app's.
            if (!StaticData.ActiveAuthenticatedUser.DatabaseInitialized ||
                StaticData.ActiveAuthenticatedUser.Version != VersionTracking.CurrentVersion ||
                StaticData.ActiveAuthenticatedUser.Build != VersionTracking.CurrentBuild)
            {
                Device.InvokeOnMainThreadAsync(async () =>
                {
                    // False means the user answered NO or database setup did not succeed.
                    if (!await CheckNewInstallation())
                    {
                        // Replaces the whole main page with the login screen on the main thread.
                        Device.BeginInvokeOnMainThread(() => { Application.Current.MainPage = new Login(); });
                        return;
                    }

                    // Reached only after the database is ready.
                    RootPageViewModel.Instance.ParentPage = new MainScreen();
                });
            }
        }

        private void HomeTapped(object sender, EventArgs e)
        {
            // Opens the master page's side menu.
            MasterPage.Instance.OpenMenu = true;
        }

        /// <summary>
        /// Every exception in this async void handler is caught and ignored, so a failed sync
        /// cannot crash the app.
        /// </summary>
        private async void Connectivity_ConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
        {
            // Names the last connection profile, e.g. "Online via WiFi"; if the list is empty, the
            // enum default gives "Online via Unknown".
            ToolBarBindingModel.OnlineStatus = Connectivity.NetworkAccess == NetworkAccess.Internet ? $"Online via {e.ConnectionProfiles.LastOrDefault()}" : "Offline";

            // Sync is attempted only with full internet access, not with local or constrained
            // access.
            if (Connectivity.NetworkAccess != NetworkAccess.Internet) return;

            try
            {
                using var cancellationTokenSource = new CancellationTokenSource();

                // The upload runs on the thread pool so the UI thread is not blocked.
                var task = Task.Run(() => new LanneviaUpload().AutomaticSynchronise(), cancellationTokenSource.Token);
                // Given only one task, WhenAny finishes when the sync finishes and returns that
                // same task.
                var finishedTask = await Task.WhenAny(task).ConfigureAwait(false);

                if (finishedTask == task) return;

                //task canceled
                cancellationTokenSource.Cancel();

                task.Wait(cancellationTokenSource.Token);
            }
            catch { }
        }

        /// <summary>
        /// Returns true when the database is already current, or when the user confirms and the
        /// rebuild succeeds.
        /// </summary>
        private async Task<bool> CheckNewInstallation()
        {
            if (!StaticData.ActiveAuthenticatedUser.DatabaseInitialized)
            {
                var result = await Application.Current.MainPage.DisplayAlert("New Installation/User detected...", "A new Installation/user has been detected\n" +
                                                                             "The application first need to set up a new database.\n" +
                                                                             "Suggested is that you completed this process while\n" +
                                                                             "Connected to WIFI.\n\n" + "Would you like to continue?", "YES", "NO").ConfigureAwait(false);

                // Because of the short-circuit, answering NO returns false without touching the
                // database.
                return result && await StartDatabaseUpdate(false).ConfigureAwait(false);
            }

            // Already initialised and on the same version and build, so nothing needs to be done.
            if (StaticData.ActiveAuthenticatedUser.Version == VersionTracking.CurrentVersion && StaticData.ActiveAuthenticatedUser.Build == VersionTracking.CurrentBuild) return true;

            var updateConfirmed = await Application.Current.MainPage.DisplayAlert("Update detected...", "An application update has been detected\n" +
                                                                          "The application first need to update the database.\n" +
                                                                           "Suggested is that you completed this process while\n" +
                                                                           "Connected to WIFI.\n\n" +
                                                                           "Would you like to continue?" +
                                                                          "", "YES", "NO").ConfigureAwait(false);

            return updateConfirmed && await StartDatabaseUpdate(false).ConfigureAwait(false);
        }

        /// <summary>
        /// Deletes the existing database and builds a new one on a background thread; the result is
        /// true only if Initialize returns true.
        /// </summary>
        private static async Task<bool> StartDatabaseUpdate(bool deleteData)
        {
            var result = false;

            try
            {
                using var cancellationTokenSource = new CancellationTokenSource();

                var task = Task.Run(() =>
                {
                    // With no connectivity the rebuild is skipped, result stays false, and the
                    // caller treats setup as failed.
                    if (!Connection.IsConnectivity()) return;
                    SqlDbBase.Instance.DeleteDb();
                    // Drops the reference to the deleted database's instance before setup begins.
                    SqlDbBase.Instance = null;
                    result = new DatabaseSetup().Initialize(true);
                }, cancellationTokenSource.Token);

                var finishedTask = await Task.WhenAny(task).ConfigureAwait(false);

                if (finishedTask != task) return result;

                //task canceled
                cancellationTokenSource.Cancel();

                task.Wait(cancellationTokenSource.Token);
            }
            catch (Exception ex)
            {
                // Any error is shown to the user, and the result returned is whatever was set
                // before the failure.
                Display.DisplayMessage("Unexpected Error", "A unexpected error has occured.\n" + ex.Message, "OK");
            }

            return result;
        }
    }
}
