using Xamarin.Forms;

namespace FieldServiceApp.Helpers
{
    /// <summary>
    /// Shows messages to the user from any thread.
    /// </summary>
    public static class Display
    {
        /// <summary>
        /// Shows a message box with one button on the UI thread.
        /// </summary>
        /// <param name="title">The title of the message.</param>
        /// <param name="message">The message.</param>
        /// <param name="cancel">The text of the button.</param>
        public static void DisplayMessage(string title, string message, string cancel)
        {
            // Returns at once; the caller does not wait for the user to close the alert.
            Device.BeginInvokeOnMainThread(async () =>
            {
                await Application.Current.MainPage.DisplayAlert(title, message, cancel).ConfigureAwait(false);
            });
        }
    }
}
