using Xamarin.Forms;

namespace FieldServiceApp.Controls
{
    /// <summary>
    /// <see cref="Editor"/> drawn without the platform underline (platform renderer).
    /// </summary>
    public class BorderlessEditor : Editor
    {
    }
}
