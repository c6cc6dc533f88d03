/*
 * Base for business object types on the main screen: by default it gives an empty view, an empty
 * item list and an update that does nothing.
 */
using Xamarin.Forms;

namespace FieldServiceApp.Models.LanneviaBusinessObjects
{
    public abstract class LanneviaObjects
    {
        public virtual ContentView SetUpMainScreen(string recId) => new ContentView();
        public virtual System.Collections.Generic.List<MainScreenItemModel> GetObjects(int selectedIndex) => new System.Collections.Generic.List<MainScreenItemModel>();
        public virtual void UpdateObjects(LanneviaObjects lanneviaObjects, int dbBasicsNumber = 100) { }
    }
}
