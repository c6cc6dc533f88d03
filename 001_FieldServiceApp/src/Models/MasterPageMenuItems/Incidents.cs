/*
 * Menu entry for service calls. Reading TargetType hides the action button and points
 * SelectedObject at this entry and at a new Incident, then returns a new MainScreen. Its search
 * and column captions are filled in from the base class slots, and it has two list choices, one
 * for the user's own calls and one for the team's.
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
    public class Incidents : MasterPageItem
    {
        public override string SearchLabel1 => "Customer Name";
        public override string SearchLabel2 => "Branch Name";
        /// <summary>
        /// On phones this caption becomes "Call ID.", the same as SearchLabel4, so both slots carry
        /// that caption there.
        /// </summary>
        public override string SearchLabel3 => Device.Idiom != TargetIdiom.Phone ? "Location" : "Call ID.";
        public override string SearchLabel4 => "Call ID.";
        public override string SearchLabel5 => "Created On";
        public override string SearchLabel6  => "Status";

        public override ObservableCollection<string> MenuItems => new ObservableCollection<string>()
        {
            "My Service Calls",
            "Team Service Calls",
        };

        public override string Title => "Service Calls";
        public override ImageSource IconSource => SvgImageSource.FromResource("FieldServiceApp.Resources.Images.Menu.servicecall.svg");
        /// <summary>
        /// Unlike Assets, no action button is offered, so both the visibility flag and the content
        /// are cleared.
        /// </summary>
        public override ContentView TargetType
        {
            get
            {
                RootPageViewModel.Instance.ButtonContentVisible = false;
                RootPageViewModel.Instance.ButtonContent = null;
                SelectedObject.Instance.MasterPageItemType = this;
                // A new Incident replaces any earlier selection on each read, so the caller should
                // read TargetType only when actually switching to this screen.
                SelectedObject.Instance.LanneviaObject = new Incident();
                return new MainScreen();
            }
        }

        /// <summary>
        /// Column captions differ from the search captions: only the first and last slots match.
        /// </summary>
        public override string Label1 => "Customer Name";

        public override string Label2 => "Deadline";

        public override string Label3 => "SubJobID";

        public override string Label4 => "Incident ID";

        public override string Label5 => "Priority";

        public override string Label6 => "Status";

    }
}
