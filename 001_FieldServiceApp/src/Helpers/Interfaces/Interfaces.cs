/*
 * Static wrappers that resolve platform-specific implementations through Xamarin.Forms
 * DependencyService, to read the device IP address or close the app.
 */
using System.Net;
using Xamarin.Forms;

namespace FieldServiceApp.Helpers.Interfaces
{
    public class Interfaces
    {
        //Gets the ip address of the phone
        public static IPAddress GetIpAddress()
        {
            return DependencyService.Get<IIpAddress>().GetIpAddress();
        }

        public static void CloseApp()
        {
            DependencyService.Get<ICloseApplication>().CloseApp();
        }
    }
}
