/*
 * Xamarin.Forms view that loads its compiled XAML, then binds it to a journals view model built
 * from its constructor arguments.
 */
using FieldServiceApp.Models.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FieldServiceApp.Views.Journal
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Note : ContentView
    {
        public Note(Helpers.Swagger.Model.ReadResponse readResponse, ViewModelBase viewModelBase, string busObRecId)
        {
            InitializeComponent();
            // Each Note gets its own view model, which receives all three constructor arguments
            // unchanged.
            BindingContext = new JournalsViewModel(readResponse, viewModelBase, busObRecId);
        }
    }

    

}
