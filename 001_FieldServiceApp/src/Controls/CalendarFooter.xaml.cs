using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FieldServiceApp.Controls
{
    /// <summary>
    /// Footer of the time sheet calendar: the selected date; a tap shows or hides the month.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CalendarFooter : ContentView
    {
        public CalendarFooter()
        {
            // Builds the compiled XAML; named elements stay null until this runs.
            InitializeComponent();
        }
    }
}
