/*
 * Shows a fixed no-connection message and listens for connectivity changes. When access becomes
 * Internet it stops listening, clears StaticData.ConnectivityPageShown and pops itself off the
 * navigation stack on the main thread.
 */
using Xamarin.Essentials;
using Xamarin.Forms;
using FieldServiceApp.Models;

namespace FieldServiceApp.Helpers
{
    /// <summary>
    /// Page shown while the device has no internet connection; it closes itself when the connection is back.
    /// </summary>
    public class ConnectivityPage : ContentPage
    {
        public ConnectivityPage()
        {
            Content = new Label
            {
                Text = "No internet connection.\nPlease check your connection.",
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            Connectivity.ConnectivityChanged += Connectivity_ConnectivityChanged;
        }

        private void Connectivity_ConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
        {
            // Any other access level leaves the page up and keeps listening.
            if (e.NetworkAccess != NetworkAccess.Internet) return;
            // Unsubscribing first means a later Internet event cannot pop the stack a second time.
            Connectivity.ConnectivityChanged -= Connectivity_ConnectivityChanged;
            Device.BeginInvokeOnMainThread(async () =>
            {
                StaticData.ConnectivityPageShown = false;
                await Navigation.PopAsync().ConfigureAwait(false);
            });
        }
    }
}
