using FieldServiceApp.Helpers.LanneviaConnector;
using FieldServiceApp.Helpers.Sqlite;
using FieldServiceApp.Helpers.Sqlite.SqlClasses;
using FieldServiceApp.Helpers.Sqlite.SqlModels;
using FieldServiceApp.Models;
using FieldServiceApp.Models.Enum;
using Xamarin.Essentials;

namespace FieldServiceApp.Helpers
{
    /// <summary>
    /// Logs the user in on the Lannevia server of the company and sets up the session.
    /// </summary>
    public class ApplicationLogin
    {
        #region Methods
        /// <summary>
        /// Checks that every login field has been filled in, and tells the user which one is missing.
        /// </summary>
        public bool CheckCredentials(string userName, string password, string companyCode)
        {
            // Only the first empty field is reported, in the order company code, username,
            // password.
            if (string.IsNullOrEmpty(companyCode))
            {
                Display.DisplayMessage("Missing Company Code.", "Please fill in your company code.", "OK");
                return false;
            }

            if (string.IsNullOrEmpty(userName))
            {
                Display.DisplayMessage("Missing Username.", "Please fill in your username.", "OK");
                return false;
            }

            if (string.IsNullOrEmpty(password))
            {
                Display.DisplayMessage("Missing Password.", "Please fill in your password.", "OK");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Gets a token, the service information, the user with his avatar and teams, and opens the user's entry in the authenticated user store.
        /// Runs on a background thread.
        /// </summary>
        /// <returns>true when the user has been logged in.</returns>
        public bool Login(string userName, string password, string companyCode)
        {
            // The credentials are saved before any check below, so a failed login still leaves
            // them in Settings.
            Settings.CompanyCode = companyCode;
            Settings.UserName = userName;
            Settings.Password = password;

            if (new Connections().GetConnectionConfiguration() == null)
            {
                Display.DisplayMessage("Unknown Company Code.", "The company code " + companyCode + " is not known.", "OK");
                return false;
            }

            if (!Connection.IsConnectivity())
            {
                Display.DisplayMessage("No Internet", "To log in you will need to be connected to the Internet.", "OK");
                return false;
            }

            // Clears the token so a new token check runs with the credentials just saved. A
            // NewToken status from that check counts as a failed login.
            StaticData.ActiveToken = null;
            if (LanneviaServiceApi.Instance.CheckTokenResponse() == ServiceTokenStatus.NewToken)
            {
                Display.DisplayMessage("Login failed", "Your username or password is not correct,\nor the Lannevia server can't be reached.", "OK");
                return false;
            }

            StaticData.ActiveServiceInfo = LanneviaServiceApi.Instance.ServiceGetServiceInfoV1();
            var user = LanneviaUsersApi.Instance.UsersGetUserByLoginIdV3(userName, AuthModes.Internal);
            // No message is shown for this failure; the caller only gets false.
            if (StaticData.ActiveServiceInfo == null || user == null) return false;

            var avatar = user.ReadFieldInformation("Avatar");
            if (!string.IsNullOrEmpty(avatar))
                user.Avatar = LanneviaCoreApi.Instance.CoreGetGalleryImageV1(avatar);
            // Teams stays null when the teams call returns nothing.
            user.Teams = LanneviaTeamsApi.Instance.TeamsGetUsersTeamsV2(user.RecordId)?.Teams;
            StaticData.ActiveUser = user;

            var preSetup = new SqlPreSetup();
            // A user who has logged in before keeps his stored database name and key. On a first
            // login the name is userName + ".db3", e.g. "tech1.db3", and the key comes from the
            // "Dbkey" preference, or is empty if there is none.
            StaticData.ActiveAuthenticatedUser = preSetup.GetAuthenticatedUser(userName) ?? new AuthenticatedUser
            {
                UserName = userName,
                DatabaseName = userName + ".db3",
                DbKey = Preferences.Get("Dbkey", string.Empty)
            };
            preSetup.StoreOrUpdateAuthenticatedUser(StaticData.ActiveAuthenticatedUser);

            // The user record is written only once his local database has been set up.
            if (StaticData.ActiveAuthenticatedUser.DatabaseInitialized)
                new SqlApplicationsUser().StoreOrUpdateLanneviaObject(user);

            // Logs out of the server session opened for this login. The user data stays in
            // StaticData.
            LanneviaServiceApi.Instance.ServiceLogoutUserV1(false);
            return true;
        }
        #endregion
    }
}
