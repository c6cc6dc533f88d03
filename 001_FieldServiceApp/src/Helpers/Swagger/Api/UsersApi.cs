using FieldServiceApp.Helpers.Swagger.Model;

namespace FieldServiceApp.Helpers.Swagger.Api
{
    /// <summary>
    /// The user and team operations of the Lannevia API.
    /// </summary>
    public class UsersApi : ApiBase
    {
        /// <summary>
        /// Both values are escaped because they go into the query string.
        /// </summary>
        public UserV2 UsersGetUserByLoginIdV3(string loginid, string loginidtype) =>
            Get<UserV2>(nameof(UsersGetUserByLoginIdV3), $"/api/V3/getuserbyloginid?loginid={Escape(loginid)}&loginidtype={Escape(loginidtype)}");

        public UserSaveResponse UsersSaveUserV2(UserSaveV2Request request) =>
            Post<UserSaveResponse>(nameof(UsersSaveUserV2), "/api/V2/saveuser", request);
    }

    /// <summary>
    /// The team operations of the Lannevia API.
    /// </summary>
    public class TeamsApi : ApiBase
    {
        /// <summary>
        /// The user's record id is escaped into a path segment.
        /// </summary>
        public TeamsV2Response TeamsGetUsersTeamsV2(string userRecordId) =>
            Get<TeamsV2Response>(nameof(TeamsGetUsersTeamsV2), $"/api/V2/getusersteams/userrecordid/{Escape(userRecordId)}");
    }
}
