using Xamarin.Forms;

namespace FieldServiceApp.Views.Mobile
{
    /// <summary>
    /// Page drawn without the navigation bar (Android CustomContentPageRenderer).
    /// </summary>
    public class NoConnection : ContentPage
    {
    }
}
