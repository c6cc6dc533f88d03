using System;
using System.Threading;
using System.Threading.Tasks;
using FieldServiceApp.Helpers;
using FieldServiceApp.Helpers.LanneviaConnector;
using FieldServiceApp.Helpers.Sqlite.SqlClasses;
using FieldServiceApp.Helpers.Swagger.Model;
using FieldServiceApp.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FieldServiceApp.Views.PopupViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChangePassword
    {
        #region Fields

        private CancellationTokenSource _tokenSource;

        #endregion
        
        #region Constructor

        public ChangePassword()
        {
            InitializeComponent();
        }

        #endregion

        #region Actions

        /// <summary>
        /// When the user click on the Save Password button
        /// </summary>
        private async void SavePassword_Clicked(object sender, EventArgs e)
        {
            // The checks run in this order and each shows its own message, so the user sees only
            // the first problem: connection, then empty fields, then mismatch.
            if (!CheckConnection()) return;

            if (!CheckEmptyFields()) return;

            if (!CheckPasswordMatch()) return;

            try
            {
                SetActivityIndicator(true, "Changing password... ");
                _tokenSource = new CancellationTokenSource();
                // ConfirmPassword is sent; CheckPasswordMatch has already ensured it equals
                // NewPassword.
                var changePassword = Task.Run(() => { PasswordReset(ConfirmPassword.Text); }, _tokenSource.Token);

                if (await Task.WhenAny(changePassword) == changePassword) { await changePassword; return; }

                _tokenSource.Cancel();
                changePassword.Wait(_tokenSource.Token);
            }
            catch (Exception exception)
            {
                Display.DisplayMessage("Password Error", exception.Message, "OK");
            }
            finally
            {
                // The popup closes on every outcome, success or error.
                SetActivityIndicator(false, string.Empty);
                Models.ViewModels.RootPageViewModel.Instance.PopupScreen = null;
                Models.ViewModels.RootPageViewModel.Instance.PopupVisible = false;
            }
        }

        /// <summary>
        /// Checks if the device has an internet connection
        /// </summary>
        /// <returns>
        /// True when the device has an internet connection
        /// False when the device doesn't have an internet connection
        /// </returns>
        private static bool CheckConnection()
        {
            if (Connection.IsConnectivity()) return true;

            Display.DisplayMessage("Connection Error", "You can only change your password when you connect to the internet.\n" +
                                                       "Please check your connection and try again",
                "OK");

            return false;
        }

        /// <summary>
        /// Checks if the new password is the same as the confirmed password 
        /// </summary>
        /// <returns></returns>
        private bool CheckPasswordMatch()
        {
            if (NewPassword.Text == ConfirmPassword.Text) return true;

            Display.DisplayMessage("Matching Error", "Your passwords do not match. Please resubmit" +
                                                     " your passwords and try again.", "OK");
            return false;
        }

        /// <summary>
        /// Checks if the New password and confirm passwords are not empty
        /// </summary>
        /// <returns> True if the fields are not empty. False otherwise </returns>
        private bool CheckEmptyFields()
        {
            if (string.IsNullOrEmpty(NewPassword.Text))
            {
                Display.DisplayMessage("New Password Empty", "Please fill your new password in the new Password field.", "OK");
                return false;
            }
            
            if (string.IsNullOrEmpty(ConfirmPassword.Text))
            {
                Display.DisplayMessage("Confirm Password Empty", "Please fill your new password in the confirm Password " +
                                                                 "field.", "OK");
                return false;
            }
            
            return true;
        }

        /// <summary>
        /// Performs a password reset request to Lannevia API
        /// </summary>
        /// <param name="password"></param>
        public void PasswordReset(string password)
        {
            // This runs on a worker thread. Without a locally stored "UserInfo" summary, nothing
            // is sent and no message is shown.
            var userInfoSummary = new SqlSummaries().GetLanneviaSummaryByName("UserInfo");
            if (userInfoSummary == null) return;

            var usr = StaticData.ActiveUser;

            usr.SetFieldInformation("AppPassword", password, false);

            var request = LanneviaUsersApi.CreateUserSaveV2Request(usr, userInfoSummary.BusObId, password);
            var response = LanneviaUsersApi.Instance.UsersSaveUserV2(request, true);
            
            // On a null or error response the method returns with no message, and the local store,
            // the session and Settings are left as they were.
            if (response == null || response.HasError == true) return; //no data to display

            // Order: store the user locally, log out of the service session, then put the password
            // in Settings so the next login uses the new one.
            StaticData.ActiveUser = usr;
            new SqlApplicationsUser().StoreOrUpdateLanneviaObject(StaticData.ActiveUser);
            LanneviaServiceApi.Instance.ServiceLogoutUserV1(false);
            Settings.Password = StaticData.ActiveUser.Password;

            Display.DisplayMessage("Success...", "Password has successfully been Changed", "OK");
        }

        private void Close_OnTapped(object sender, EventArgs e)
        {
            Models.ViewModels.RootPageViewModel.Instance.PopupVisible = false;
            Models.ViewModels.RootPageViewModel.Instance.PopupScreen = null;
        }

        /// <summary>
        /// Sets the status of the loading overlay
        /// </summary>
        /// <param name="enabled"> The active status </param>
        /// <param name="message"> The message to display on the screen  </param>
        private static void SetActivityIndicator(bool enabled, string message)
        {
            // PopupVisible is the inverse of enabled: the popup hides while the overlay shows and
            // comes back when the overlay is cleared.
            Models.ViewModels.RootPageViewModel.Instance.PopupVisible = !enabled;
            Models.ViewModels.RootPageViewModel.Instance.ActivityVisible = enabled;
            Models.ViewModels.RootPageViewModel.Instance.OverlayVisible = enabled;
            Models.ViewModels.RootPageViewModel.Instance.MessageVisible = enabled;
            Models.ViewModels.RootPageViewModel.Instance.MessageValue = message;
        }
        
        #endregion
    }
}
