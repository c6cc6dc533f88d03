using System;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FieldServiceApp.Views.Popups.Messages
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class AddOrCreateMessagePopup : PopupPage
	{
		public AddOrCreateMessagePopup(EventHandler add, EventHandler createQuote, EventHandler cancel)
		{
			InitializeComponent();
			SvgOptionsDecide.OnButtonTapped      += add;
			SvgOptionsCreateQuote.OnButtonTapped += createQuote;
			BtnCancelMessage.OnButtonTapped      += cancel;
		}
	}
}
