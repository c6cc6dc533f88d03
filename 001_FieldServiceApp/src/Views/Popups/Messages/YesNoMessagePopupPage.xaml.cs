using System;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FieldServiceApp.Views.Popups.Messages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class YesNoMessagePopupPage : PopupPage
    {
		public YesNoMessagePopupPage(string message, EventHandler cancel, EventHandler yes)
        {
			InitializeComponent();
			lblMessage.Text = message;
			btnCancel.OnButtonTapped += cancel;
			btnConfirm.OnButtonTapped += yes;
		}

		void Cancel_OnClicked(object sender, EventArgs e)
		{
			btnCancel.IsEnabled = false;
			Navigation.PopPopupAsync();
		}
    }
}
