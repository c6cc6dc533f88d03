/*
 * Reads cached teams from SQLite, either all teams of one type or a single team by its ID. A
 * lookup by ID gives null when nothing matches.
 */
using System.Collections.Generic;
using System.Linq;
using FieldServiceApp.Helpers.Swagger.Client;
using FieldServiceApp.Helpers.Swagger.Model;
using FieldServiceApp.Models.Enum;
using SQLite;

namespace FieldServiceApp.Helpers.Sqlite.SqlClasses
{
    public class SqlTeams
    {
        public List<Team> GetAllLanneviaTeams(TeamType teamType)
        {
            // The enum is turned into its name first, because the query compares Type against that
            // string.
            var type = teamType.ToString();
            return SqlDbBase.Instance.DatabaseConnection.Table<Team>().Where(x => x.Type == type).ToList();
        }
        public Team GetLanneviaTeamByTeamId(string teamId)
        {
            return SqlDbBase.Instance.DatabaseConnection.Table<Team>().SingleOrDefault(x => x.TeamId == teamId);
        }
    }
}
