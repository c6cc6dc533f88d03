/*
 * Menu entry for the user's profile that hides and clears the shared action button, then returns
 * the profile view.
 */
using FFImageLoading.Svg.Forms;
using FieldServiceApp.Views;
using FieldServiceApp.Views.ActionButtons;
using FieldServiceApp.Models.ViewModels;
using Xamarin.Forms;

namespace FieldServiceApp.Models.MasterPageMenuItems
{
    public class MyProfile : MasterPageItem
    {
        public override string Title => "My Profile";
        public override ImageSource IconSource => SvgImageSource.FromResource("FieldServiceApp.Resources.Images.Menu.profile.svg");
        public override ContentView TargetType
        {
            get
            {
                RootPageViewModel.Instance.ButtonContentVisible = false;
                RootPageViewModel.Instance.ButtonContent = null;
                // The Views. qualifier is required, because a bare MyProfile here would name this
                // menu class.
                return new Views.MyProfile();
            }
        }
    }
}
