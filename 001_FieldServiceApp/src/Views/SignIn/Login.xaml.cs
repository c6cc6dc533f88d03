/*
 * Sign-in page code-behind. The constructor binds a LoginViewModel, checks the device model, and
 * starts login at once when auto login is set. Login checks the credentials, shows a busy message,
 * and runs the login call on a background task. On success it marks the user as logged in and
 * replaces the main page with Menu on the main thread. The password toggle shows the password for
 * five seconds and then hides it again.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using FFImageLoading.Svg.Forms;
using FieldServiceApp.Helpers;
using FieldServiceApp.Helpers.Interfaces;
using FieldServiceApp.Models;
using FieldServiceApp.Models.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FieldServiceApp.Views.SignIn
{
	/// <summary>
    /// <see cref="Xamarin.Forms.ContentPage"/> that handles the user login.
    /// </summary>
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class Login
    {
			#region Constructors
		/// <summary>
		/// Default constructor. Initializes component and view model for view.
		/// </summary>
		public Login()
        {
             InitializeComponent();
			// The binding context must be set before the two calls below, because both cast it to
			// LoginViewModel.
			BindingContext = new LoginViewModel();
			OnCheckCompatibility();
			// Auto login calls the click handler directly, with this page as the sender.
			if (Settings.AutoLogin) BtnLogin_OnClicked(this, EventArgs.Empty);
        }
        #endregion

		#region Invoked Methods
		async void PasswordVisible_OnTapped(object sender, EventArgs e)
		{
			((LoginViewModel)BindingContext).IsPassword = !((LoginViewModel)BindingContext).IsPassword;
			// When IsPassword is false the text is visible, so the "off" icon is shown.
			ShowPassword.Source = !((LoginViewModel)BindingContext).IsPassword ?
			SvgImageSource.FromResource("FieldServiceApp.Resources.Images.Logon.password_visibility_off.svg") :
			SvgImageSource.FromResource("FieldServiceApp.Resources.Images.Logon.password_visibility.svg");
			if (((LoginViewModel)BindingContext).IsPassword)
			{
				return;
			}

			// After five seconds the password is hidden again, whatever taps happen during the
			// wait.
			await Task.Delay(5000);
			((LoginViewModel)BindingContext).IsPassword = true;
			ShowPassword.Source = SvgImageSource.FromResource("FieldServiceApp.Resources.Images.Logon.password_visibility.svg");
		}

		async void BtnLogin_OnClicked(object sender, EventArgs e)
		{
			var model = BindingContext as LoginViewModel;
			var application = new ApplicationLogin();
			// If the credential check fails, nothing else happens and no busy message is shown.
			if (!application.CheckCredentials(model?.UserName, model?.Password, model?.CompanyCode))
				return;
			OnEnableScreenMessage(true, "Login...");
			var loginResult = false;
			try
			{
				using var tokenSource = new CancellationTokenSource();
				Task task = Task.Run(() =>
				{
					loginResult = application.Login(
						model?.UserName,
						model?.Password,
						model?.CompanyCode
					);
				}, tokenSource.Token);
				// Because of ConfigureAwait(false), the code after this can resume off the UI
				// thread, which is why the page replacement in finally is posted with
				// BeginInvokeOnMainThread.
				Task completedTask = await Task.WhenAny(task).ConfigureAwait(false);
				if (completedTask == task)
				{
					// Awaiting the finished task rethrows any exception from Login, and the catch
					// below shows its message.
					await task;
					// This return still runs the finally block, where loginResult decides whether
					// to navigate.
					return;
				}
				tokenSource.Cancel();
				task.Wait(tokenSource.Token);
			}
			catch (Exception exception)
			{
				Helpers.Display.DisplayMessage("Login error", exception.Message, "OK");
			}
			finally
			{
				// loginResult stays false when Login threw or returned false; the page then stays
				// and only the busy message is cleared.
				if (loginResult)
				{
					StaticData.IsLoggedIn = true;
					Device.BeginInvokeOnMainThread(() =>
					{
						Application.Current.MainPage = new Menu();
					});
				}
				OnEnableScreenMessage(false, string.Empty);
			}
		}

        void Terms_OnTapped(object sender, EventArgs e) => Helpers.Display.DisplayMessage("Privacy Policy", new TermsAndConditions().Current, "OK");
		#endregion

		#region Methods
		/// <summary>
		/// Drives the view model's busy flag and message text while login runs.
		/// </summary>
		void OnEnableScreenMessage(bool enabled, string text)
		{
			((LoginViewModel)BindingContext).IsBusy = enabled;
			((LoginViewModel)BindingContext).Message = text;
		}

		void OnCheckCompatibility()
		{
			// Only iOS phones are checked; every other device returns here.
			if (Device.Idiom != TargetIdiom.Phone || Device.RuntimePlatform != Device.iOS) return;
			switch (DeviceInfo.Model)
			{
				case "iPhone 5s":
				case "iPhone SE":
				case "iPhone 5c":
				case "iPhone 5":
				case "iPhone8,4":
				case "iPhone6,2":
				case "iPhone6,1":
				case "iPhone5,4":
				case "iPhone5,3":
				case "iPhone5,2":
				case "iPhone5,1":
				case "iPhone4,1":
					// Listed models get an alert, and after it is dismissed the app is closed
					// through ICloseApplication.
					Device.BeginInvokeOnMainThread(async () => {
						await DisplayAlert("Compatibility Error", "Your device is not compatible with this version\n Try installing it on iphone 6 and up\n Close application?", "Yes").ConfigureAwait(false);
						// With no registered implementation, the null-conditional skips the close.
						DependencyService.Get<ICloseApplication>()?.CloseApp();
					});
					break;
				default:
					break;
			}
		}
		#endregion
	}
}
