using System.Collections.Generic;
using System.Runtime.Serialization;
using SQLite;

namespace FieldServiceApp.Helpers.Swagger.Model
{
    /// <summary>
    /// A Lannevia team; SQLite table.
    /// </summary>
    [DataContract]
    public class Team
    {
        [PrimaryKey]
        [DataMember(Name = "teamId")]
        public string TeamId { get; set; }

        [DataMember(Name = "teamName")]
        public string TeamName { get; set; }

        /// <summary>
        /// The team type (User or Workgroup).
        /// </summary>
        [DataMember(Name = "teamType")]
        public string Type { get; set; }
    }

    /// <summary>
    /// The teams of a user.
    /// </summary>
    [DataContract]
    public class TeamsV2Response
    {
        /// <summary>
        /// A user's teams are also kept inside UserV2 as JSON through TeamString.
        /// </summary>
        [DataMember(Name = "teams")]
        public List<Team> Teams { get; set; }
    }
}
