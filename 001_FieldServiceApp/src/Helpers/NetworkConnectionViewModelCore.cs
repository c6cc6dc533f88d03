using System.ComponentModel;
using FieldServiceApp.Models;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace FieldServiceApp.Helpers
{
	/// <summary>
    /// This class allows existing viewmodels to inherit from 1 viewmodel or act as the viewmodel
    /// </summary>
    public class NetworkConnectionViewModelCore : INotifyPropertyChanged
	{
		#region Events

		/// <summary>
		/// Invocation list handling when a property is changed on this object.
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged;
		#endregion
		#region Constructors

		/// <summary>
		/// Sets up iss connection handler so that if the conection is lost attempt to display the no connection page
		/// </summary>
		public NetworkConnectionViewModelCore()
		{
			// Each instance adds its own handler to the static ConnectivityChanged event.
			Connectivity.ConnectivityChanged += (sender, args) =>  // register event for connectivity changes
			{
				// ConnectivityPageShown prevents a second push while the page is up; an empty
				// navigation stack is skipped.
				if (Connectivity.NetworkAccess != NetworkAccess.Internet && Application.Current.MainPage.Navigation.NavigationStack.Count != 0 && !StaticData.ConnectivityPageShown)
                {   // if not connected and on that screen display no connection message
					StaticData.ConnectivityPageShown = true;
					// Navigation has to run on the UI thread, so the push is marshalled there.
					Device.BeginInvokeOnMainThread(async () =>
					{
						await Application.Current.MainPage.Navigation.PushAsync(new ConnectivityPage());
					});
				}
			};
		}

		#endregion
	}
}
