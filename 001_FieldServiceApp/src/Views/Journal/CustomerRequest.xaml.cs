/*
 * A compiled XAML view whose constructor loads its markup and then binds it to a new
 * JournalsViewModel built from all three constructor arguments.
 */
using FieldServiceApp.Helpers.Swagger.Model;
using FieldServiceApp.Models.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FieldServiceApp.Views.Journal
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CustomerRequest : ContentView
    {
        public CustomerRequest(ReadResponse readResponse, ViewModelBase viewModelBase, string busObRecId)
        {
            this.InitializeComponent();

            // Set after InitializeComponent so that the bindings declared in the XAML resolve
            // against this view model.
            this.BindingContext = new JournalsViewModel(readResponse, viewModelBase, busObRecId);
        }
    }
}
