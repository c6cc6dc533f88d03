/*
 * Menu entry for events that hides and clears the shared action button, then returns the events
 * view.
 */
using FFImageLoading.Svg.Forms;
using FieldServiceApp.Helpers;
using FieldServiceApp.Models.LanneviaBusinessObjects;
using FieldServiceApp.Models.ViewModels;
using FieldServiceApp.Views;
using FieldServiceApp.Views.ActionButtons;
using Xamarin.Forms;

namespace FieldServiceApp.Models.MasterPageMenuItems
{
    public class Events : MasterPageItem
    {
        public override string Title => "Events";
        public override ImageSource IconSource => SvgImageSource.FromResource("FieldServiceApp.Resources.Images.Menu.events.svg");
        public override ContentView TargetType
        {
            get
            {
                RootPageViewModel.Instance.ButtonContentVisible = false;
                RootPageViewModel.Instance.ButtonContent = null;
                // The Views. qualifier is required: inside this namespace a bare Events resolves
                // to this menu class.
                return new Views.Events();
            }
        }
    }
}
