/*
 * Shows a remote-support history view whose XAML bindings read from a JournalsViewModel built from
 * the three constructor arguments.
 */
using FieldServiceApp.Helpers.Swagger.Model;
using FieldServiceApp.Models.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FieldServiceApp.Views.Journal
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RemoteSupportHistory : ContentView
    {
        public RemoteSupportHistory(ReadResponse readResponse, ViewModelBase viewModelBase, string busObRecId)
        {
            InitializeComponent();
            // Each instance builds its own view model from the arguments, so views don't share
            // binding state.
            this.BindingContext = new JournalsViewModel(readResponse, viewModelBase, busObRecId);
        }
    }
}
