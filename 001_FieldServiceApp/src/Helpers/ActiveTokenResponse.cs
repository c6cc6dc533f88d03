using FieldServiceApp.Helpers.Swagger.Model;
using FieldServiceApp.Models;

namespace FieldServiceApp.Helpers
{
    /// <summary>
    /// The Lannevia token of the session; the same holder as <see cref="StaticData.ActiveToken"/>.
    /// Setting an empty token makes the next call log in again.
    /// </summary>
    public static class ActiveTokenResponse
    {
        public static TokenResponse Instance
        {
            // There is no storage of its own: reads and writes go straight to
            // StaticData.ActiveToken, so both names always see the same token.
            get => StaticData.ActiveToken;
            set => StaticData.ActiveToken = value;
        }
    }
}
