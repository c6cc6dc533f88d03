using System.Collections.Generic;

namespace FieldServiceApp.Helpers.Sqlite.SqlModels.BusinessObjects.Major
{
    /// <summary>
    /// The main Lannevia business objects whose summaries, templates and schemas the app keeps
    /// </summary>
    public static class MajorObjects
    {
        /// <summary>
        /// The property is expression-bodied, so each read builds a new list of new instances.
        /// </summary>
        public static List<LanneviaBusinessObject> AllMajorObjects => new List<LanneviaBusinessObject>
        {
            new Incident(),
            new Journal(),
            new ServiceCallActivity(),
            new ConfigurationItem(),
            new AutomatedTimesheet(),
            new UserInfo()
        };
    }

    /// <summary>
    /// Service call; the records are kept as ReadResponse
    /// </summary>
    public class Incident : LanneviaBusinessObject { }

    /// <summary>
    /// Journal group (notes, comments, histories ...), kept as related items of the incidents
    /// </summary>
    public class Journal : LanneviaBusinessObject { }

    /// <summary>
    /// All of its behaviour comes from the base class.
    /// </summary>
    public class ServiceCallActivity : LanneviaBusinessObject { }

    /// <summary>
    /// Configuration item group (the asset types), kept as related items of the incidents
    /// </summary>
    public class ConfigurationItem : LanneviaBusinessObject { }

    /// <summary>
    /// The Lannevia users (profile, password, picture)
    /// </summary>
    public class UserInfo : LanneviaBusinessObject { }
}
