/*
 * A Xamarin.Forms view that loads its compiled XAML layout and binds it to a JournalsViewModel
 * built from the constructor's arguments.
 */
using FieldServiceApp.Models.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using FieldServiceApp.Helpers.Swagger.Model;
using FieldServiceApp.Models;

namespace FieldServiceApp.Views.Journal
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class QueueHistory : ContentView
    {
        public QueueHistory(ReadResponse readResponse, ViewModelBase viewModelBase, string busObRecId)
        {
            InitializeComponent();
            // Each view instance gets its own view model, passed all three constructor arguments
            // unchanged.
            BindingContext = new JournalsViewModel(readResponse, viewModelBase, busObRecId);
           
        }
    }
}
