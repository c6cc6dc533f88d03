/*
 * Removes or fetches ManagerFolder rows by their Association value, on top of the inherited
 * generic helpers; the delete runs a bound-parameter statement and clears every matching row.
 */
using System.Linq;
using FieldServiceApp.Helpers.Swagger.Model;

namespace FieldServiceApp.Helpers.Sqlite.SqlClasses
{
    public class SqlOneSteps : SqlBusinessObject
    {
        public int DeleteLanneviaOneStepsByAssociation(string association)
        {
            var sql = $"DELETE FROM {nameof(ManagerFolder)} WHERE Association=?";
            return SqlDbBase.Instance.DatabaseConnection.Execute(sql, association);
        }

        public ManagerFolder GetOneStepsByAssociation(string association)
        {
            return SqlDbBase.Instance.DatabaseConnection.Table<ManagerFolder>().SingleOrDefault(x => x.Association == association);
        }
    }
}
