/*
 * Resets the app's offline data after a deliberate gesture: five taps within ten seconds, then a
 * confirmation dialog. The first tap starts a ten-second countdown that clears the shared tap
 * counter, and later taps add to the same counter. Once confirmed, it clears the session and saved
 * login settings, deletes both local SQLite databases and returns the user to the login page.
 */
using FieldServiceApp.Helpers;
using FieldServiceApp.Models;
using FieldServiceApp.Models.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FieldServiceApp.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MyProfile : ContentView
    {
        /// <summary>
        /// Taps counted in the current ten-second window. CountDown clears it when the window ends,
        /// and it is also cleared after the dialog closes.
        /// </summary>
        private int _taps;

        public MyProfile()
        {
            InitializeComponent();
            BindingContext = new ProfileViewModel();
        }

        /// <summary>
        /// Waits ten seconds and then clears the tap count, so taps only add up within that window.
        /// </summary>
        private async System.Threading.Tasks.Task CountDown()
        {
            await System.Threading.Tasks.Task.Delay(10000);
            _taps = 0;
        }

        private async void ClearDatabase(object sender, System.EventArgs e)
        {
            _taps++;

            // Only the first tap starts the window. Because it awaits, this handler resumes after
            // the reset with _taps at 0 and returns below.
            if (_taps == 1)
            {
                await CountDown().ConfigureAwait(true);
            }

            // For example, taps two to four return here, and a fifth tap within the window goes on
            // to the confirmation.
            if (_taps < 5)
            {
                return;
            }

            var confirmed = await Application.Current.MainPage.DisplayAlert("Database Reset...",
                "Are you sure you want to reset the\noff-line database?\nPlease be aware that all local stored data\nwill be lost\nand that a complete new data-set\nwill be downloaded", "YES",
                "NO");

            // Cleared whatever the answer, so another five taps are needed before the dialog shows
            // again.
            _taps = 0;

            if (!confirmed)
            {
                return;
            }

            Models.SelectedObject.Instance = null;
            StaticData.ActiveUser = null;
            StaticData.ActiveAuthenticatedUser = null;
            StaticData.ActiveServiceInfo = null;
            StaticData.ActiveToken = null;

            StaticData.IsLoggedIn = false;

            Settings.UserName = string.Empty;
            Settings.CompanyCode = string.Empty;
            Settings.Password = string.Empty;

            Settings.RememberPassword = false;
            Settings.AutoLogin = false;
            Settings.OptIn = false;

            Helpers.Sqlite.SqlClasses.SqlDbBase.Instance.DeleteDb();

            // The instance is nulled only after its database is deleted.
            Helpers.Sqlite.SqlClasses.SqlDbBase.Instance = null;

            new Helpers.Sqlite.SqlPreSetup().DeleteDb();

            // Login becomes the root page, and the root view model singleton is cleared.
            Application.Current.MainPage = new Views.SignIn.Login();
            RootPageViewModel.Instance = null;
        }
    }
}
