using Xamarin.Forms;

namespace FieldServiceApp.Controls
{
    /// <summary>
    /// <see cref="WebView"/> that shows the HTML text of a Lannevia field.
    /// </summary>
    public class CustomWebView : WebView
    {
    }
}
