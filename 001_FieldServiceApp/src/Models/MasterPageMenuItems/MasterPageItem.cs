/*
 * Abstract base for side-menu entries. Subclasses override the title, the icon and TargetType,
 * whose getter returns the screen to show and may change shared view-model state first. Six column
 * labels, six search labels and a list of sub-menu names default to empty, so an entry that does
 * not override them shows nothing in those slots.
 */
using System.Collections.ObjectModel;
using FieldServiceApp.Models.LanneviaBusinessObjects;
using Xamarin.Forms;

namespace FieldServiceApp.Models.MasterPageMenuItems
{
    public abstract class MasterPageItem
    {
        public virtual string Title => string.Empty;
        public virtual ImageSource IconSource => null;
        public virtual ContentView TargetType => null;
	    /// <summary>
	    /// Non-phones get 45 high and 120 wide, and phones get 35 and 80.
	    /// </summary>
	    public double HeightRequest => Device.Idiom != TargetIdiom.Phone ? 45 : 35;
	    public double WidthRequest => Device.Idiom != TargetIdiom.Phone ? 120 : 80;

		public virtual string Label1 => string.Empty;
        public virtual string Label2 => string.Empty;
        public virtual string Label3 => string.Empty;
        public virtual string Label4 => string.Empty;
        public virtual string Label5 => string.Empty;
        public virtual string Label6 => string.Empty;

        public virtual string SearchLabel1 => string.Empty;
        public virtual string SearchLabel2 => string.Empty;
        public virtual string SearchLabel3 => string.Empty;
        public virtual string SearchLabel4 => string.Empty;
        public virtual string SearchLabel5 => string.Empty;
        public virtual string SearchLabel6 => string.Empty;

        /// <summary>
        /// A new empty collection is returned on every read.
        /// </summary>
        public virtual ObservableCollection<string> MenuItems => new ObservableCollection<string>();
    }
}
