/*
 * An add button that, once camera permission is granted, shows the barcode page in the root page's
 * information area. Without permission it shows a message and does nothing more.
 */
using System;
using FFImageLoading.Svg.Forms;
using FieldServiceApp.Helpers;
using FieldServiceApp.Models.ViewModels;
using FieldServiceApp.Views.PopupViews;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace FieldServiceApp.Views.ActionButtons
{
    /// <summary>
    /// Action button of the assets page: opens the barcode scanner that finds a configuration item.
    /// </summary>
    public class NewCIScanActionButton : ContentView
    {
        public NewCIScanActionButton()
        {
            // The SVG is an embedded resource. Its name must match the assembly's default
            // namespace plus the folder path, or the image stays empty.
            var button = new ImageButton
            {
                StyleId = nameof(NewCIScanActionButton),
                Source = SvgImageSource.FromResource("FieldServiceApp.Resources.Images.General.add.svg"),
                BackgroundColor = Color.Transparent,
                HeightRequest = 60,
                WidthRequest = 60
            };
            button.Clicked += Button_Clicked;
            Content = button;
        }

        private async void Button_Clicked(object sender, EventArgs e)
        {
            // Any status other than Granted, such as Denied or Unknown, leads to the message and
            // return. The request may prompt the user, so the handler awaits it.
            if (await Helpers.Permissions.CheckAndRequestPermissionAsync(new Xamarin.Essentials.Permissions.Camera()) != PermissionStatus.Granted)
            {
                Display.DisplayMessage("Camera", "The camera is needed to scan the barcode.", "OK");
                return;
            }

            // The barcode page is assigned before the area is made visible, so the area already
            // holds it when shown.
            RootPageViewModel.Instance.InformationScreen = new BarcodePage();
            RootPageViewModel.Instance.InformationScreenVisible = true;
        }
    }
}
