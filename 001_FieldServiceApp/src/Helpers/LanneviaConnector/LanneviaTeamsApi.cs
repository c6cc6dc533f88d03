using FieldServiceApp.Helpers.Swagger.Api;
using FieldServiceApp.Helpers.Swagger.Model;

namespace FieldServiceApp.Helpers.LanneviaConnector
{
    /// <summary>
    /// The Lannevia teams. Every call returns null when it failed; verbose shows the error.
    /// </summary>
    public class LanneviaTeamsApi : LanneviaApi<TeamsApi>
    {
        /// <summary>
        /// Single shared instance; the constructor is private, so every caller uses this one.
        /// </summary>
        public static LanneviaTeamsApi Instance { get; } = new LanneviaTeamsApi();

        private LanneviaTeamsApi()
        {
        }

        /// <summary>
        /// Returns the teams of a user.
        /// </summary>
        public TeamsV2Response TeamsGetUsersTeamsV2(string userRecordId, bool verbose = true)
        {
            // Returns null when the call failed.
            return Call(api => api.TeamsGetUsersTeamsV2(userRecordId), verbose);
        }
    }
}
