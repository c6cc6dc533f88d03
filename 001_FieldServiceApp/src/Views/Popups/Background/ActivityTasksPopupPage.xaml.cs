using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using FFImageLoading.Svg.Forms;
using FieldServiceApp.Helpers;
using FieldServiceApp.Helpers.DebugOutput;
using FieldServiceApp.Interface.RestClient;
using FieldServiceApp.Interface.WCF;
using FieldServiceApp.Models;
using FieldServiceApp.Models.DatabaseModel;
using FieldServiceApp.Models.DatabaseModel.Others;
using FieldServiceApp.Views.Popups.Messages;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FieldServiceApp.Views.Popups.Background
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ActivityTasksPopupPage : PopupPage
    {
        EventHandler CheckBoxChanged;
		readonly List<ActivityTaskModel> _taskItem;
		public ActivityTasksPopupPage(List<ActivityTaskModel> activityTaskItems, object tag, EventHandler cbChanged)
		{
			InitializeComponent();
            _taskItem = activityTaskItems;
			lstActivityTask.ItemsSource = activityTaskItems;
			lstActivityTask.BindingContext = tag;
            CheckBoxChanged = cbChanged;
		}

		async void CheckBox_OnCheckChanged(object sender, bool valueChanged)
		{
			try
			{
				if (((CheckBox) sender).FindParent<StackLayout>().BindingContext is ActivityTaskModel selectedItem)
				{
					selectedItem.HasCompleted = !selectedItem.HasCompleted;
					if(valueChanged) return;
					for (var i = 0; i < ((CheckBox) sender).FindParent<Frame>().FindParent<StackLayout>().FindParent<StackLayout>().Children.Count; i++)
					{
						if (((SvgCachedImage) ((CheckBox) sender).FindParent<Frame>().FindParent<StackLayout>().FindParent<StackLayout>().Children[i]).IsEnabled)
							((SvgCachedImage) ((CheckBox) sender).FindParent<Frame>().FindParent<StackLayout>().FindParent<StackLayout>().Children[i]).IsEnabled = false;
					}
					SQLRepository repository = new SQLRepository();
					repository.UpdateSingle(selectedItem);
					repository.Close();
					ActivityEvent activity = PopupNavigation.Instance.PopupStack.LastOrDefault()?.BindingContext as ActivityEvent;
					CallDispatcher activityDispatcher = new CallDispatcher(activity, DispatcherServiceType.Activity);
					activityDispatcher.PerformCall();
					TaskItemModel task          = new TaskItemModel();
					task.JobOrder               = Convert.ToInt32(activity?.JobID);
					task.ActivityId             = Convert.ToInt32(activity?.ActivityID);
					task.Items                  = new List<ActivityTaskModel> { selectedItem };
					task.ProductionUnitID       = "1";
					task.CommunicationInControl = false;
					task.CommunicationVerified  = false;
					task.DeviceID               = Device.OnPlatform(0, 1, 4);
					task.HasError               = false;
					task.HasCompleted           = true;
					task.ProjectOrder           = 0;
					task.StatusUnits            = string.Empty;
					task.StatusCertificate      = string.Empty;
					task.StatusOutput           = string.Empty;
					AsyncExecutor asyncExecutor = new AsyncExecutor(false, false, false, false, true, false, true, true, false, false)
					                                .SetActivityToComplete(task);
						await asyncExecutor.ExecuteAsync();
					CheckBoxChanged?.Invoke(_taskItem, null);
				}
			}
			catch (Exception exception)
			{
				DebugOutputLogger.WriteLine(exception);
				Helpers.Display.DisplayMessage("Task completion error", exception.Message, "OK");
			}
		}

		async void Cancel_OnClicked(object sender, EventArgs e)
		{
			try
			{
			    await PopupNavigation.Instance.PopAllAsync(true).ConfigureAwait(false);
			}
			catch (Exception exception)
			{
				DebugOutputLogger.WriteLine(exception);
				Helpers.Display.DisplayMessage("Popup Navigation error", exception.Message, "OK");
			}
		}
	}
}
