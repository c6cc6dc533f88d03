using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Pages;
using FieldServiceApp.Models.DatabaseModel;

namespace FieldServiceApp.Views.Popups.Tasks
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class PopupPageActivityTasks : PopupPage
	{
		public PopupPageActivityTasks(List<ActivityTaskModel> activityTaskItems, EventHandler cbChanged)
		{
			InitializeComponent();
		}
	}
}
