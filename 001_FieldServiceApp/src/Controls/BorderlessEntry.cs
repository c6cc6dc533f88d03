using Xamarin.Forms;

namespace FieldServiceApp.Controls
{
    /// <summary>
    /// <see cref="Entry"/> drawn without the platform underline (platform renderer).
    /// </summary>
    public class BorderlessEntry : Entry
    {
    }
}
