/*
 * Reads and deletes locally stored search folders by their Association value. The constructor
 * makes sure the SearchFolder table exists before either call.
 */
using System.Linq;
using FieldServiceApp.Helpers.Swagger.Client;
using FieldServiceApp.Helpers.Swagger.Model;
using SQLite;

namespace FieldServiceApp.Helpers.Sqlite.SqlClasses
{
    public class SqlSearches
    {
        public SqlSearches()
        {
            SqlDbBase.Instance.DatabaseConnection.CreateTable<SearchFolder>();
        }
        public int DeleteLanneviaSearchesByAssociation(string association)
        {
            return SqlDbBase.Instance.DatabaseConnection.Execute("DELETE FROM SearchFolder WHERE Association=?", association);
        }

        /// <summary>
        /// Returns null when no folder matches, and throws if more than one row has the same
        /// association.
        /// </summary>
        public SearchFolder GetSearchesByAssociation(string association)
        {
            return SqlDbBase.Instance.DatabaseConnection.Table<SearchFolder>().SingleOrDefault(x => x.Association == association);
        }
    }

}
