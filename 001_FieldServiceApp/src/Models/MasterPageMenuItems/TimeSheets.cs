/*
 * Menu entry for timesheets that shows a new-timesheet-entry action button and returns the
 * timesheet view. It leaves SelectedObject untouched.
 */
using FFImageLoading.Svg.Forms;
using FieldServiceApp.Models.ViewModels;
using FieldServiceApp.Views;
using FieldServiceApp.Views.ActionButtons;
using Xamarin.Forms;

namespace FieldServiceApp.Models.MasterPageMenuItems
{
    public class TimeSheets : MasterPageItem
    {
		

        public override string Title => $"TimeSheets";
        public override ImageSource IconSource => SvgImageSource.FromResource("FieldServiceApp.Resources.Images.Menu.timesheet.svg");
        public override ContentView TargetType
        {
            get
            {
                RootPageViewModel.Instance.ButtonContentVisible = true;
                RootPageViewModel.Instance.ButtonContent = new NewTimeSheetEntryActionButton();
                // The Views. qualifier is required, because a bare TimeSheets here would name this
                // menu class.
                return new Views.TimeSheets();
            }
        }
        
    }
}
