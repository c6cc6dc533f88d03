using Android.App;
using Android.Content;
using Android.Gms.Common;
using Android.OS;
using Android.Runtime;
using FieldServiceApp.Models.ViewModels;
using FFImageLoading.Forms.Platform;
using Rg.Plugins.Popup;
using Xamarin.Essentials;
using Xamarin.Forms.Platform.Android;

namespace FieldServiceApp.Droid
{
	/// <summary>
	/// Rotation and size changes don't recreate the activity, so OnCreate runs once per instance;
	/// SingleTask reuses the running instance on relaunch.
	/// </summary>
	[Activity (Label = "Contoso Field Service", Icon = "@drawable/Logo", Theme = "@style/MyTheme", MainLauncher = true, ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize, LaunchMode=Android.Content.PM.LaunchMode.SingleTask)]
	public class MainActivity : FormsAppCompatActivity
	{
		internal static readonly string ChannelId = "my_notification_channel";

		public const string Tag = "MainActivity";

		protected override void OnCreate (Bundle bundle)
		{
			base.OnCreate (bundle);

			//We have a popup - This is vital for popups to render
			Popup.Init(this, bundle);

			//Enablefastrender
			CachedImageRenderer.Init(true);

			//Forms init
			Xamarin.Forms.Forms.Init(this, bundle);

			//Push notifications
			IsPlayServicesAvailable();
			CreateNotificationChannel();

			Xamarin.Essentials.Platform.Init(this, bundle);
			Plugin.Media.CrossMedia.Current.Initialize();

			//Load the view
			CachedImageRenderer.InitImageViewHandler();
			ZXing.Net.Mobile.Forms.Android.Platform.Init();

			//Track versions
			VersionTracking.Track();

			//Status bar
			if (Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop)
			{
				Window?.AddFlags (Android.Views.WindowManagerFlags.DrawsSystemBarBackgrounds);
			}

			//Keep the screen on
			Window?.SetFlags (Android.Views.WindowManagerFlags.KeepScreenOn, Android.Views.WindowManagerFlags.KeepScreenOn);

			//Force full screen
			Window?.SetFlags(Android.Views.WindowManagerFlags.Fullscreen, Android.Views.WindowManagerFlags.Fullscreen);

			LoadApplication (new App ());
		}

		public bool IsPlayServicesAvailable()
		{
			int resultCode = GoogleApiAvailability.Instance.IsGooglePlayServicesAvailable(this);
			if (resultCode != ConnectionResult.Success)
			{
				if (GoogleApiAvailability.Instance.IsUserResolvableError(resultCode))
				{
					var alert = new AlertDialog.Builder(this).Create();
					alert?.SetTitle("Google Play not available...");
					alert?.SetMessage("Google play is not installed or accessible\nAlthough the app will function\nyou will not receive any push notifications!");
					alert?.SetIcon(Resource.Drawable.android_dialog_alert);
					alert?.SetButton("OK", (senderAlert, args) =>
					{
					});

					alert?.Show();
				}
				else
				{
					Android.Util.Log.Debug(Tag, "This device is not supported");
					// Finish does not stop OnCreate; the remaining setup and LoadApplication still
					// run before the activity closes.
					Finish();
				}

				// OnCreate ignores this result; startup carries on.
				return false;
			}

			Android.Util.Log.Debug(Tag, "Google Play Services is available.");
			return true;
		}

		void CreateNotificationChannel()
		{
			if (Build.VERSION.SdkInt < BuildVersionCodes.O)
			{
				// Notification channels are new in API 26 (and not a part of the
				// support library). There is no need to create a notification
				// channel on older versions of Android.
				return; 
			}

			var channelName = ChannelId;
			var channelDescription = string.Empty;
			// Creating a channel with an existing id again changes only its name and description,
			// so this can run on every launch.
			var channel = new NotificationChannel(ChannelId, channelName, NotificationImportance.Default)
			{
				Description = channelDescription
			};

			((NotificationManager) GetSystemService(NotificationService))?.CreateNotificationChannel(channel);
		}

		public override void OnRequestPermissionsResult (int requestCode, string[] permissions, [GeneratedEnum] Android.Content.PM.Permission[] grantResults)
		{
			// Essentials gets the results first so its pending permission requests complete.
			Xamarin.Essentials.Platform.OnRequestPermissionsResult (requestCode, permissions, grantResults);
			base.OnRequestPermissionsResult (requestCode, permissions, grantResults);
		}

		/// <summary>
		/// Base is never called, so the back button never closes the activity; on other pages it
		/// does nothing.
		/// </summary>
		public override void OnBackPressed()
		{
			//Only handle the back button when the Menu page is shown
			if (Xamarin.Forms.Application.Current.MainPage.GetType() != typeof(Views.Menu))
			{
				return;
			}

			//Default settings
			RootPageViewModel.Instance.ActivityVisible = false;

			//Default back operation: move to main menu and clear down all fields.
			RootPageViewModel.Instance.PopupScreen = null;
			RootPageViewModel.Instance.PopupVisible = false;

			RootPageViewModel.Instance.MessageValue = string.Empty;
			RootPageViewModel.Instance.MessageVisible = false;

			//Clear Information
			RootPageViewModel.Instance.InformationScreen = null;
			RootPageViewModel.Instance.InformationScreenVisible = false;

			RootPageViewModel.Instance.OverlayVisible = false;
			RootPageViewModel.Instance.ProgressValue = string.Empty;
			RootPageViewModel.Instance.ProgressVisible = false;

			//Move to menu
			RootPageViewModel.Instance.ParentPage = new Views.MainScreen();
		}
	}
}
