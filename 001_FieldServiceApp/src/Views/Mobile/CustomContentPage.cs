using Xamarin.Forms;

namespace FieldServiceApp.Views.Mobile
{
    /// <summary>
    /// Content page drawn without the navigation bar (Android CustomContentPageRenderer).
    /// </summary>
    public class CustomContentPage : ContentPage
    {
    }
}
