using System;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FieldServiceApp.Views.Popups.Messages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InformationMessagePopupPage : PopupPage
    {
		public InformationMessagePopupPage(string title, string message)
        {
			InitializeComponent();
            lblTitle.Text = title;
            lblMessage.Text = message;
		}

		void Cancel_OnClicked(object sender, System.EventArgs e)
		{
			Navigation.PopPopupAsync(true);
		}
	}
}
