using System.Collections.Generic;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using SQLite;

namespace FieldServiceApp.Helpers.Swagger.Model
{
    /// <summary>
    /// The summary of a Lannevia business object definition; a group (e.g. Customer) lists its members in <see cref="GroupSummaries"/>.
    /// Also the SQLite table of the downloaded summaries.
    /// </summary>
    [DataContract]
    public class Summary
    {
        #region Properties
        [PrimaryKey]
        [DataMember(Name = "busObId")]
        public string BusObId { get; set; }

        [DataMember(Name = "name")]
        public string Name { get; set; }

        [DataMember(Name = "displayName")]
        public string DisplayName { get; set; }

        /// <summary>
        /// Whether this summary is a group of business objects.
        /// </summary>
        [DataMember(Name = "group")]
        public bool? Group { get; set; }

        /// <summary>
        /// Group members are nested Summary objects. They are stored inside the group's row as
        /// JSON, not as rows of their own.
        /// </summary>
        [Ignore]
        [DataMember(Name = "groupSummaries")]
        public List<Summary> GroupSummaries { get; set; }

        /// <summary>
        /// The group summaries as JSON: the SQLite column of <see cref="GroupSummaries"/>.
        /// </summary>
        public string GroupSummaryString
        {
            // Serialization recurses, so members of members are stored too.
            get => JsonConvert.SerializeObject(GroupSummaries);
            set => GroupSummaries = value == null ? null : JsonConvert.DeserializeObject<List<Summary>>(value);
        }
        #endregion
    }
}
