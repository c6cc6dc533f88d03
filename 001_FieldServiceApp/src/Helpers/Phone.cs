using System;
using System.Collections.Generic;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace FieldServiceApp.Helpers
{
    /// <summary>
    /// Calls a phone number with the dialer of the device.
    /// </summary>
    public class Phone
    {
        /// <summary>
        /// Lets the user pick one of the numbers (when there are several) and opens the dialer with it.
        /// </summary>
        public void MakeCall(List<string> numbers)
        {
            // The action sheet and the dialer are UI calls, so the whole sequence runs on the main
            // thread.
            Device.BeginInvokeOnMainThread(async () =>
            {
                // One number opens the dialer at once; with several, the action sheet returns the
                // chosen text, "Cancel", or null when it is dismissed.
                var number = numbers.Count == 1
                    ? numbers[0]
                    : await Application.Current.MainPage.DisplayActionSheet("Select a number", "Cancel", null, numbers.ToArray()).ConfigureAwait(false);
                // Nothing is dialled when the sheet was cancelled or dismissed.
                if (string.IsNullOrEmpty(number) || number == "Cancel") return;
                try
                {
                    PhoneDialer.Open(number);
                }
                catch (Exception ex)
                {
                    Display.DisplayMessage("Call Failed!", ex.Message, "OK");
                }
            });
        }
    }
}
