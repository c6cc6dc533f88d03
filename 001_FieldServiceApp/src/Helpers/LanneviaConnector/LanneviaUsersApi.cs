using FieldServiceApp.Helpers.Swagger.Api;
using FieldServiceApp.Helpers.Swagger.Model;
using FieldServiceApp.Models.Enum;

namespace FieldServiceApp.Helpers.LanneviaConnector
{
    /// <summary>
    /// The Lannevia users. Every call returns null when it failed; verbose shows the error.
    /// </summary>
    public class LanneviaUsersApi : LanneviaApi<UsersApi>
    {
        /// <summary>
        /// Single shared instance; the constructor is private, so every caller uses this one.
        /// </summary>
        public static LanneviaUsersApi Instance { get; } = new LanneviaUsersApi();

        private LanneviaUsersApi()
        {
        }

        /// <summary>
        /// Creates the request that saves the user's fields and password; the user keeps the new password.
        /// </summary>
        public static UserSaveV2Request CreateUserSaveV2Request(UserV2 user, string busObId, string password)
        {
            user.Password = password;
            // UserInfoFields refers to the same list as user.Fields, so a later change to either
            // shows in both.
            return new UserSaveV2Request
            {
                BusObId = busObId,
                BusObRecId = user.RecordId,
                LoginId = user.UserName,
                Password = password,
                UserInfoFields = user.Fields
            };
        }

        public UserV2 UsersGetUserByLoginIdV3(string loginId, AuthModes loginIdType, bool verbose = true)
        {
            // The login id type is sent as its enum name, e.g. AuthModes.Internal becomes
            // "Internal".
            return Call(api => api.UsersGetUserByLoginIdV3(loginId, loginIdType.ToString()), verbose);
        }

        public UserSaveResponse UsersSaveUserV2(UserSaveV2Request userSaveV2Request, bool verbose = true)
        {
            // Returns null when the call failed.
            return Call(api => api.UsersSaveUserV2(userSaveV2Request), verbose);
        }
    }
}
