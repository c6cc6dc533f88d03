using System;
using System.Collections.Generic;
using Xamarin.Essentials;

namespace FieldServiceApp.Helpers
{
    /// <summary>
    /// Composes an e-mail in the mail application of the device.
    /// </summary>
    public class Mail
    {
        /// <summary>
        /// Being async void, callers cannot await this or catch its errors, so every failure is
        /// shown as a message here.
        /// </summary>
        public async void SendEmail(List<string> to, string subject, string body)
        {
            try
            {
                await Email.ComposeAsync(new EmailMessage { To = to, Subject = subject, Body = body }).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                Display.DisplayMessage("Email Failed!", ex.Message, "OK");
            }
        }
    }
}
