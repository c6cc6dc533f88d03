/*
 * Forwards to the given incident's GetObjects, passing a new Incident and the dbBasicsNumber
 * value.
 */
using FieldServiceApp.Helpers.Sqlite.SqlClasses;
using FieldServiceApp.Models.LanneviaBusinessObjects;

namespace FieldServiceApp.Helpers.Database
{
    public class BusinessObjects
    {
        public void GetBusinessObjects(Incident incident, int dbBasicsNumber)
        {
            incident.GetObjects(new Incident(), dbBasicsNumber);
        }
    }
}
