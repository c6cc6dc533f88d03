using System;
using System.Collections.Generic;
using FieldServiceApp.Helpers;
using FieldServiceApp.Helpers.DebugOutput;
using FieldServiceApp.Models.DatabaseModel;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FieldServiceApp.Views.Popups.Background
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class QuoteTasksPopupPage : PopupPage
	{
		public QuoteTasksPopupPage(List<ActivityTaskModel> QuoteTaskItems, object tag)
		{
			InitializeComponent();
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();
		}

		void CheckBox_OnCheckChanged(object sender, bool value)
		{
		}

		async void Cancel_OnClicked(object sender, EventArgs e)
		{
			try
			{
				await PopupNavigation.Instance.PopAsync(true).ConfigureAwait(false);
			}
			catch (Exception exception)
			{
				DebugOutputLogger.WriteLine(exception);
				Helpers.Display.DisplayMessage("Popup Navigation error", exception.Message, "OK");
			}
		}

	}
}
