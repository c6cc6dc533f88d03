using Xamarin.Forms;

namespace FieldServiceApp.Views.Mobile
{
    /// <summary>
    /// Shell with tabs drawn without the navigation bar (Android ActivityInformationTabPageRenderer).
    /// </summary>
    public class ActivityInformationTabPage : Shell
    {
    }
}
