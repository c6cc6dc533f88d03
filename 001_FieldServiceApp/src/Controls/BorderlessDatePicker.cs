using Xamarin.Forms;

namespace FieldServiceApp.Controls
{
    /// <summary>
    /// <see cref="DatePicker"/> drawn without the platform underline (platform renderer).
    /// </summary>
    public class BorderlessDatePicker : DatePicker
    {
    }
}
