/*
 * Shows a view whose XAML bindings read from a journals view model built from the given read
 * response, parent view model and record id.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using FieldServiceApp.Models.ViewModels;
using FieldServiceApp.Helpers.Swagger.Model;

namespace FieldServiceApp.Views.Journal
{
    [XamlCompilation ( XamlCompilationOptions.Compile )]
    public partial class SLMHistory : ContentView
    {
        public SLMHistory ( ReadResponse readResponse , ViewModelBase viewModelBase , String busObRecId)
        {
            InitializeComponent ();
            // Set after InitializeComponent so the new context flows to the elements the XAML just
            // created.
            BindingContext = new JournalsViewModel ( readResponse , viewModelBase , busObRecId);
        }
    }
}
