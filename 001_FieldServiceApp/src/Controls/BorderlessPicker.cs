using Xamarin.Forms;

namespace FieldServiceApp.Controls
{
    /// <summary>
    /// <see cref="Picker"/> drawn without the platform underline (platform renderer).
    /// </summary>
    public class BorderlessPicker : Picker
    {
        /// <summary>
        /// The selected item as shown in the picker (its <see cref="Picker.ItemDisplayBinding"/> text), or null.
        /// </summary>
        public object SelectedValue => SelectedIndex >= 0 && SelectedIndex < Items.Count ? Items[SelectedIndex] : null;
    }
}
