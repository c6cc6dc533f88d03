// Stand-in for the Android device: the camera, scanner, finger on the signature pad, network switch and popup layer.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace FieldServiceApp.Device
{
    static class DeviceHooks
    {
        /// <summary>Runs a device command (on the UI thread); unknown commands throw.</summary>
        public static void Run(string verb, string arg)
        {
            switch (verb)
            {
                case "offline": Connectivity.SetNetworkAccess(NetworkAccess.None); break;
                case "online": Connectivity.SetNetworkAccess(NetworkAccess.Internet); break;
                case "photo":
                    if (!File.Exists(arg)) throw new FileNotFoundException("no such picture", arg);
                    Plugin.Media.CrossMedia.NextPhotoPath = Path.GetFullPath(arg);
                    break;
                case "scan":
                    // the camera reads off the UI thread
                    if (Task.Run(() => ZXing.Net.Mobile.Forms.ZXingScannerView.SimulateScan(arg)).Result == 0)
                        throw new InvalidOperationException("no scanner is open");
                    break;
                case "sign":
                    var pads = Popups().Cast<Element>().Append(Application.Current.MainPage)
                        .SelectMany(Xamarin.Forms.Internals.VisualTree.Descendants).OfType<SignaturePad.Forms.SignaturePadView>().ToList();
                    if (pads.Count == 0) throw new InvalidOperationException("no signature pad is open");
                    foreach (var pad in pads)
                        pad.DrawStroke(new[] { new Point(10, 40), new Point(40, 10), new Point(70, 40), new Point(100, 10) });
                    break;
                default: throw new InvalidOperationException("unknown command: " + verb);
            }
        }

        /// <summary>The popup pages shown over the app, oldest first.</summary>
        public static IEnumerable<Page> Popups() => Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopupStack;
    }
}
