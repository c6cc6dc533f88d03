/*
 * Menu entry that opens the asset list. Reading TargetType has side effects: it shows a scan
 * action button and points the shared SelectedObject at this entry and at a fresh Asset before
 * building a new MainScreen. The two sets of six labels give the captions for the search fields
 * and the list columns; they differ only in the fifth slot.
 */
using System.Collections.ObjectModel;
using FFImageLoading.Svg.Forms;
using FieldServiceApp.Helpers;
using FieldServiceApp.Models.LanneviaBusinessObjects;
using FieldServiceApp.Models.ViewModels;
using FieldServiceApp.Views;
using FieldServiceApp.Views.ActionButtons;
using Xamarin.Forms;

namespace FieldServiceApp.Models.MasterPageMenuItems
{
    public class Assets : MasterPageItem
    {
        public override string SearchLabel1 => "Name";
        public override string SearchLabel2 => "Modified";
        public override string SearchLabel3 => "Type";
        public override string SearchLabel4 => "Barcode";
        public override string SearchLabel5 => "Asset";
        public override string SearchLabel6 => "Status";

        /// <summary>
        /// A new collection is built on every read, so changes made by a caller are not kept.
        /// </summary>
        public override ObservableCollection<string> MenuItems => new ObservableCollection<string>()
        {
            "My Mobile Assets"
        };

        public override string Title => "Assets";
        public override ImageSource IconSource => SvgImageSource.FromResource("FieldServiceApp.Resources.Images.Menu.configuration_item.svg");
        public override ContentView TargetType
        {
            get
            {
	            // Each read of TargetType creates a new action button and a new screen, and it
	            // replaces any earlier selection.
	            RootPageViewModel.Instance.ButtonContentVisible = true;
				RootPageViewModel.Instance.ButtonContent = new NewCIScanActionButton();
                // The shared selection is set before the MainScreen is created, so anything that
                // screen reads from SelectedObject while it is being built already sees this
                // entry.
                SelectedObject.Instance.MasterPageItemType = this;

				SelectedObject.Instance.LanneviaObject = new Asset();
                return new MainScreen();
            }
        }

        public override string Label1 => "Name";

        public override string Label2 => "Modified";

        public override string Label3 => "Type";

        public override string Label4 => "Barcode";

        public override string Label5 => "Tag";

        public override string Label6 => "Status";
    }
}
