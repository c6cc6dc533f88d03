/*
 * A compiled XAML content view that builds its controls, then binds them to a journals view model
 * made from the read response, parent view model and record id.
 */
namespace FieldServiceApp.Views.Journal {
    using global::Xamarin.Forms;
    using global::Xamarin.Forms.Xaml;
    
    
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MailHistory : global::Xamarin.Forms.ContentView {
        
        public MailHistory(FieldServiceApp.Helpers.Swagger.Model.ReadResponse readResponse, FieldServiceApp.Models.ViewModels.ViewModelBase viewModelBase, string busObRecId) {
            this.InitializeComponent();
            // Setting BindingContext explicitly overrides any context inherited from a parent
            // view.
            base.BindingContext = new FieldServiceApp.Models.ViewModels.JournalsViewModel(readResponse, viewModelBase, busObRecId);
        }
    }
}
