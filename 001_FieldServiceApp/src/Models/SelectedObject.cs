using FieldServiceApp.Models.LanneviaBusinessObjects;
using FieldServiceApp.Models.MasterPageMenuItems;

namespace FieldServiceApp.Models
{
    /// <summary>
    /// The menu item and the kind of Lannevia object the main screen shows; service calls until another menu item is chosen.
    /// </summary>
    public class SelectedObject
    {
        private static SelectedObject _instance;

        /// <summary>
        /// The selection of the session; setting it to null starts a new one.
        /// </summary>
        public static SelectedObject Instance
        {
            // Creates the instance on first read, and again after it was set to null.
            get => _instance ??= new SelectedObject();
            set => _instance = value;
        }

        public MasterPageItem MasterPageItemType { get; set; } = new Incidents();

        /// <summary>
        /// Must agree with MasterPageItemType; both start on service calls.
        /// </summary>
        public LanneviaObjects LanneviaObject { get; set; } = new Incident();

        /// <summary>
        /// The index of the chosen list of the menu item (e.g. My or Team Service Calls).
        /// </summary>
        public int LanneviaObjectIndex { get; set; }
    }
}
