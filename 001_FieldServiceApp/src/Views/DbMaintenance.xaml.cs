/*
 * Provides the database maintenance screen: three buttons refresh templates, lookup tables or
 * service calls from the server, and a fourth wipes all local data. Each refresh asks the user to
 * confirm, then requires Internet access, then shows the shared overlay while the download runs on
 * a background task. Afterwards it hides the overlay and logs out of the service, whatever the
 * outcome. Reset clears the session, stored settings and both databases, then replaces the main
 * page with the login screen. All screen state goes through the RootPageViewModel, StaticData and
 * Settings singletons rather than fields of this view.
 */
using System;
using System.CodeDom.Compiler;
using System.Threading;
using System.Threading.Tasks;
using FieldServiceApp.Helpers;
using FieldServiceApp.Helpers.LanneviaConnector;
using FieldServiceApp.Helpers.Database;
using FieldServiceApp.Helpers.Sqlite.SqlClasses;
using FieldServiceApp.Helpers.Sqlite.SqlModels.BusinessObjects.Lookup;
using FieldServiceApp.Models;
using FieldServiceApp.Models.LanneviaBusinessObjects;
using FieldServiceApp.Models.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Application = Xamarin.Forms.Application;

#pragma warning disable RCS1090 // Add call to 'ConfigureAwait' (or vice versa).

namespace FieldServiceApp.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DbMaintenance : ContentView
    {
        public DbMaintenance()
        {
            InitializeComponent();
            // XAML bindings resolve against the view itself, not against a separate view model.
            BindingContext = this;
        }

        private void Close(object sender, EventArgs e)
        {
            // Closing swaps the root view model's ParentPage to a new MainScreen instead of
            // popping a navigation stack.
            RootPageViewModel.Instance.ParentPage = new MainScreen();
        }

        /// <summary>
        /// Downloads the database template prerequisites after confirmation and a connectivity
        /// check, blocking the UI with the shared overlay meanwhile.
        /// </summary>
        private async void UpdateBasics_OnButtonTapped(object sender, EventArgs e)
        {         
            if (!await Application.Current.MainPage.DisplayAlert("Updating templates",
                "You are about to update the database templates\n" +
                "Depending on your organizational structure and database size\n"+
                "this could can take a quite some time\n" +
                "and consume a decent amount of data.\n" +
                "We advice to perform the update while connected\n"+
                "via an uncapped mobile or WIFI connection.\n"+
                "Do you want to continue?", "YES", "NO"))
            {
                return;
            }

            // The shared progress counter is reset before the connectivity check, so it is zeroed
            // even when the check fails and nothing is downloaded.
            DatabaseSetup.ProgressValue = 0;

            if (!CheckConnection())
            {
                return;
            }
            
            SetActivityIndicator(true, string.Empty);
            try
            {
                using (var tokenSource = new CancellationTokenSource())
                {
                    // The download runs on the thread pool so the UI stays responsive. A false
                    // result is reported to the user as a message, not thrown, so it does not
                    // reach the catch block.
                    var task = Task.Run(() =>
                    {
                        if (!new LanneviaPreRequirements().GetPreRequirements(100))
                        {
                            Display.DisplayMessage("Update Error",
                                "There was a problem downloading the database basics\n" +
                                "If this keep reoccurring please contact your Lannevia Support", "OK");
                        }
                    }, tokenSource.Token);
                    // Awaiting the finished task rethrows any exception from the background work
                    // into the catch below. Because of ConfigureAwait(false), the rest of the
                    // method may continue on a pool thread.
                    if (await Task.WhenAny(task).ConfigureAwait(false) == task) { await task; return; }
                    tokenSource.Cancel();
                    task.Wait(tokenSource.Token);
                }
            }
            catch (Exception ex)
            {
                Display.DisplayMessage("Update Error",
                    "There was a problem updating the database" + ex.Message, "OK");
            }
            finally
            {
                // The overlay is hidden through the main thread because this may run on a pool
                // thread. It runs after success, after an exception, and after the early return
                // inside the using block.
                Device.BeginInvokeOnMainThread(() => SetActivityIndicator(false, string.Empty));
                // Every refresh attempt ends with a service logout, successful or not.
                LanneviaServiceApi.Instance.ServiceLogoutUserV1(false);
            }
        }

        /// <summary>
        /// One flag drives the overlay, spinner, message and progress visibility together. The
        /// message is replaced and the progress text is cleared on every call, showing and hiding
        /// alike.
        /// </summary>
        private static void SetActivityIndicator(bool enabled, string message)
        {
            RootPageViewModel.Instance.OverlayVisible = enabled;
            RootPageViewModel.Instance.ActivityVisible = enabled;
            RootPageViewModel.Instance.MessageVisible = enabled;
            RootPageViewModel.Instance.MessageValue = message;
            RootPageViewModel.Instance.ProgressVisible = enabled;
            RootPageViewModel.Instance.ProgressValue = string.Empty;
        }

        private static bool CheckConnection()
        {
            // Only full Internet access passes; ConstrainedInternet, Local, None or Unknown all
            // show the message and return false.
            if (Connectivity.NetworkAccess == NetworkAccess.Internet)
            {
                return true;
            }
            Display.DisplayMessage("No Internet",
                "To update the database items you will need\n" +
                "to be connected to the Internet.\n" +
                "Please make sure your device is\n" +
                "connect to the internet and try again.", "OK");
            return false;
        }

        /// <summary>
        /// Same flow as the template update, but it fetches every lookup object type instead of the
        /// prerequisites.
        /// </summary>
        private async void UpdateLookUpTables_OnButtonTapped(object sender, EventArgs e)
        {
            if (!await Application.Current.MainPage.DisplayAlert("Updating lookup tables",
                "You are about to update the lookup tables\n" +
                "Depending on your organizational structure and database size\n" +
                "this could can take a quite some time\n" +
                "and consume a decent amount of data.\n" +
                "We advice to perform the update while connected\n" +
                "via an uncapped mobile or WIFI connection.\n" +
                "Do you want to continue?", "YES", "NO"))
            {
                return;
            }

            DatabaseSetup.ProgressValue = 0;

            if (!CheckConnection())
            {
                return;
            }
            SetActivityIndicator(true, string.Empty);
            try
            {
                using (var tokenSource = new CancellationTokenSource())
                {
                    var task = Task.Run(() =>
                    {
                        // Failures here surface only as exceptions, which reach the catch block
                        // through the awaited task.
                        new BusinessLookUpObjects().GetLookupObjects(LookupObjects.AllLookupObjects, 100);
                    }, tokenSource.Token);
                    if (await Task.WhenAny(task).ConfigureAwait(false) == task) { await task; return; }
                    tokenSource.Cancel();
                    task.Wait(tokenSource.Token);
                }
            }
            catch (Exception ex)
            {
                Display.DisplayMessage("Update Error",
                    "There was a problem updating the database" + ex.Message, "OK");
            }
            finally
            {
                Device.BeginInvokeOnMainThread(() => SetActivityIndicator(false, string.Empty));
                LanneviaServiceApi.Instance.ServiceLogoutUserV1(false);
            }
        }

        /// <summary>
        /// Destroys all local state after confirmation. Unlike the refresh handlers, it needs no
        /// connectivity check and shows no overlay.
        /// </summary>
        private async void Reset_OnButtonTapped(object sender, EventArgs e)
        {
            if (!await Application.Current.MainPage.DisplayAlert("Database Reset...",
                "Are you sure you want to reset the\n" +
                "off-line database?\n" +
                "Please be aware that all local stored data\n" +
                "will be lost\n" +
                "and that a complete new data-set\n" +
                "will be downloaded", "YES", "NO"))
            {
                return;
            }

            // The service logout comes before the token and user objects are cleared.
            LanneviaServiceApi.Instance.ServiceLogoutUserV1(false);
            SelectedObject.Instance = null;
            StaticData.ActiveUser = null;
            StaticData.ActiveAuthenticatedUser = null;
            StaticData.ActiveServiceInfo = null;
            StaticData.ActiveToken = null;
            StaticData.IsLoggedIn = false;

            // Stored credentials and login preferences are blanked, so the next sign-in starts
            // with empty fields and auto login off.
            Settings.UserName = string.Empty;
            Settings.CompanyCode = string.Empty;
            Settings.Password = string.Empty;
            Settings.RememberPassword = false;
            Settings.AutoLogin = false;
            Settings.OptIn = false;

            // The database is deleted through the current singleton before that reference is
            // dropped.
            SqlDbBase.Instance.DeleteDb();
            SqlDbBase.Instance = null;

            // A second database deletion goes through the pre-setup helper, so both stores are
            // removed.
            new FieldServiceApp.Helpers.Sqlite.SqlPreSetup().DeleteDb();
            
            // The login page becomes the main page first; only then is the root view model
            // singleton released.
            Application.Current.MainPage = new FieldServiceApp.Views.SignIn.Login();
            RootPageViewModel.Instance = null;
        }

        /// <summary>
        /// Re-downloads service call business objects, using a new Incident as the object type,
        /// with the same confirm, connectivity, overlay and logout sequence as the other refreshes.
        /// </summary>
        private async void UpdateBusinessObjects_OnButtonTapped(object sender, EventArgs e)
        {
            if (!await Application.Current.MainPage.DisplayAlert("Refresh Service Calls",
                "You are about to re-download all\n" +
                "Depending on how many service calls are assigned to your team\n" +
                "this could can take a quite some time\n" +
                "and consume a decent amount of data.\n" +
                "We advice to perform the update while connected\n" +
                "via an uncapped mobile or WIFI connection.\n" +
                "Do you want to continue?", "YES", "NO"))
            {
                return;
            }

            DatabaseSetup.ProgressValue = 0;

            if (!CheckConnection())
            {
                return;
            }
            SetActivityIndicator(true, string.Empty);
            try
            {
                using (var tokenSource = new CancellationTokenSource())
                {
                    var task = Task.Run(() =>
                    {
                        // Like the lookup refresh, errors reach the user only through the catch
                        // block's message.
                        new BusinessObjects().GetBusinessObjects(new Incident(), 100);
                    }, tokenSource.Token);
                    
                    if (await Task.WhenAny(task).ConfigureAwait(false) == task) { await task; return; }
                    tokenSource.Cancel();
                    task.Wait(tokenSource.Token);
                }
            }
            catch (Exception ex)
            {
                Display.DisplayMessage("Update Error",
                    "There was a problem updating the database" + ex.Message, "OK");
            }
            finally
            {
                Device.BeginInvokeOnMainThread(() => SetActivityIndicator(false, string.Empty));
                LanneviaServiceApi.Instance.ServiceLogoutUserV1(false);
            }
        }
    }
}
#pragma warning disable RCS1090 // Add call to 'ConfigureAwait' (or vice versa).
