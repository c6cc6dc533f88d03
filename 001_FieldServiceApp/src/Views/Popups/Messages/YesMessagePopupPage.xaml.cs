using System;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FieldServiceApp.Views.Popups.Messages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class YesMessagePopupPage : PopupPage
    {
		public YesMessagePopupPage(string message, string title, EventHandler yes)
        {
			InitializeComponent();
            lblTitle.Text = title;
			lblMessage.Text = message;
            btnConfirm.OnButtonTapped += yes;
		}

		void Cancel_OnClicked(object sender, System.EventArgs e)
		{
			Navigation.PopPopupAsync(true);
		}
	}
}
