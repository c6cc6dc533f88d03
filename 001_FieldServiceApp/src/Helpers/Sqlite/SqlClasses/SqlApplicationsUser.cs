/*
 * Looks up one stored UserV2 row by exact user name through the shared connection, returning null
 * when none matches and throwing if several do.
 */
using System.Linq;
using FieldServiceApp.Helpers.Swagger.Model;

namespace FieldServiceApp.Helpers.Sqlite.SqlClasses
{

    public class SqlApplicationsUser : SqlBusinessObject
    {
        public UserV2 GetApplicationUser(string userName)
        {
            return
                SqlDbBase.Instance.DatabaseConnection.Table<UserV2>().SingleOrDefault(x => x.UserName == userName);
        }
    }
}
