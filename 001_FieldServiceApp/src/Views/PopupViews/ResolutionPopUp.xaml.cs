/*
 * Shows a filterable list of choices in a popup; choosing one sends its text through
 * MessagingCenter under the constructor's message key, and choosing or closing hides the popup
 * through RootPageViewModel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FieldServiceApp.Controls;
using FieldServiceApp.Models.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FieldServiceApp.Views.PopupViews
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ResolutionPopUp : ContentView
	{
		private readonly string _message;
		private readonly List<string> _resolutionList;

		public ResolutionPopUp(IEnumerable<string> values, string message)
		{
			InitializeComponent();
			_message = message;

			// The full list is kept so that filtering always starts from the unfiltered values.
			ResolutionListView.ItemsSource = _resolutionList = values.ToList();
		}

		private void Close_OnClicked(object sender, EventArgs e)
		{
			RootPageViewModel.Instance.PopupVisible = false;
			RootPageViewModel.Instance.PopupScreen = null;
		}

		private void ListView_OnItemSelected(object sender, SelectedItemChangedEventArgs e)
		{
			// The chosen text is passed as the sender argument, and _message is the message name
			// subscribers listen for.
			MessagingCenter.Send((((ListView)sender).SelectedItem).ToString(), _message);
			RootPageViewModel.Instance.PopupVisible = false;
			RootPageViewModel.Instance.PopupScreen = null;
		}

		private void InputView_OnTextChanged(object sender, TextChangedEventArgs e)
		{
			var input = (BorderlessEntry) sender;
			// Matching is a case-sensitive substring test, and empty text restores the whole list.
			ResolutionListView.ItemsSource = !string.IsNullOrEmpty(input.Text)
				? _resolutionList.Where(x => x.Contains(input.Text))
				: _resolutionList;
		}

		private void Search_OnTapped(object sender, EventArgs e)
		{
			// Tapping the search icon toggles focus on the entry.
			if (Search.IsFocused)
				Search.Unfocus();
			else
				Search.Focus();
		}
	}
}
