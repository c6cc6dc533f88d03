using Xamarin.Forms;

namespace FieldServiceApp.Views.Mobile
{
    /// <summary>
    /// Shell with tabs without margins (Android MenuPageTabPageRenderer).
    /// </summary>
    public class MenuPageTabPage : Shell
    {
    }
}
