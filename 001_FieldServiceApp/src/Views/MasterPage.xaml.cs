using ImageCircle.Forms.Plugin.Abstractions;

using FieldServiceApp.Helpers.LanneviaConnector;
using FieldServiceApp.Helpers.Sqlite.SqlClasses;
using FieldServiceApp.Models;
using FieldServiceApp.Models.ViewModels;
using FieldServiceApp.Views.SignIn;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static FieldServiceApp.Helpers.Settings;

namespace FieldServiceApp.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class MasterPage : ContentPage
	{
		public MasterPageViewModel MasterPageViewModel;
		/// <summary>
		/// Set by the constructor to the most recently built MasterPage.
		/// </summary>
		public static MasterPage Instance { get; set; }

		#region "Constructors"
		/// <summary>
		/// Default constructor
		/// </summary>
        public MasterPage()
        {
			this.InitializeComponent();
			this.BindingContext = MasterPageViewModel = new MasterPageViewModel();
			MasterPage.Instance = this;
			this.MenuListView.ItemsSource = MasterPageViewModel.ItemsList;
		}
		#endregion

		#region "Properties"

		/// <summary>
		/// Lets you set OpenMenu or not
		/// </summary>
		public bool OpenMenu
		{
			// Write-only. The page's Parent must be a MasterDetailPage, otherwise the cast yields
			// null and the assignment throws.
			set
			{
				(Parent as MasterDetailPage).IsPresented = value;
			}
		}

		/// <summary>
		/// Lets you get the listview from master page.
		/// </summary>
		public ListView MenuList
		{
			get
			{
				return MenuListView;
			}
		}

		#endregion

		#region "Events"

		/// <summary>
		/// Called when a user is trying to log out.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		async void OnLogOutAsync(object sender, System.EventArgs e)
        {
            // With ConfigureAwait(false), the code below may run off the UI thread, so the page
            // swap is marshalled to the main thread.
            var canLogout = await Application.Current.MainPage.DisplayAlert(
                "LOGOUT...",  "Are you sure you want to log out?",
                "YES", "NO").ConfigureAwait(false);

			if(!canLogout)
            {
                return;
            }

            // The session is logged out and all shared state is cleared before the Login page
            // replaces the main page.
            LanneviaServiceApi.Instance.ServiceLogoutUserV1(false);
			SelectedObject.Instance = null;
			AutoLogin = false;
			// The stored password survives only when RememberPassword is set.
			if (!RememberPassword) Password = string.Empty;
            StaticData.ActiveUser = null;
            SqlDbBase.Instance = null;
            RootPageViewModel.Instance.ParentPage = null;
            RootPageViewModel.Instance = null;
            Device.BeginInvokeOnMainThread(() =>
            {
                Application.Current.MainPage = new Login();
            });
        }

		/// <summary>
		/// Called when a user clicks on tabbed icon of the menu.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		void OnHomeTapped(object sender, System.EventArgs e)
		{
			// Tapping home only closes the flyout menu.
			Instance.OpenMenu = false;
		}

		#endregion
	}
}
