/*
 * Queries and deletes cached user team memberships in the UserTeamMemberShipModel table, adding
 * these on top of SqlBusinessObject.
 */
using System.Collections.Generic;
using System.Linq;
using FieldServiceApp.Helpers.Sqlite.SqlModels;
using FieldServiceApp.Models.Lannevia.BusinessObjects;

namespace FieldServiceApp.Helpers.Sqlite.SqlClasses
{
    public class SqlUserTeamMemberShip : SqlBusinessObject
    {
        public List<UserTeamMemberShipModel> GetLanneviaUserTeamMembershipByTeamId(string teamId)
        {
            return SqlDbBase.Instance.DatabaseConnection.Table<UserTeamMemberShipModel>().Where(x => x.TeamId == teamId).ToList();
        }

        /// <summary>
        /// Matches the RecordId column against the given record ID and returns how many rows were
        /// removed.
        /// </summary>
        public int DeleteTeamMemberShipByUserBusObRecId(string busObRecId)
        {
            return SqlDbBase.Instance.DatabaseConnection.Execute("DELETE FROM UserTeamMemberShipModel WHERE RecordId=?", busObRecId);
        }
    }
}
