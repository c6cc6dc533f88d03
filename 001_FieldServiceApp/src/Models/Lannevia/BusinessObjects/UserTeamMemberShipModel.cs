namespace FieldServiceApp.Models.Lannevia.BusinessObjects
{
    /// <summary>
    /// Membership of a user (RecordId) in a Lannevia team
    /// </summary>
    public class UserTeamMemberShipModel
    {
        /// <summary>
        /// There is one team per entry, so a user in several teams has several entries.
        /// </summary>
        public string TeamId { get; set; }

        public string RecordId { get; set; }
    }
}
