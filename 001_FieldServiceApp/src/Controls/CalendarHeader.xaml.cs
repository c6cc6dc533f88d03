/*
 * A data template whose content is defined in the paired XAML markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FieldServiceApp.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CalendarHeader : DataTemplate
    {
        public CalendarHeader()
        {
            // Loads that XAML content into this template.
            InitializeComponent ();
        }
    }
}
