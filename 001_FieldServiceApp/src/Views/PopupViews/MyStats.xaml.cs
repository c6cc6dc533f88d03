/*
 * Content view bound to a new ProfileViewModel; its close button hides the popup by clearing the
 * shared RootPageViewModel flag.
 */
using System;
using FieldServiceApp.Models.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FieldServiceApp.Views.PopupViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MyStats : ContentView
    {
        public MyStats()
        {
            InitializeComponent();
            BindingContext = new ProfileViewModel();
        }

        private void Close_OnClicked(object sender, EventArgs e)
        {
            // The popup's visibility is held on the shared instance, not on this view.
            RootPageViewModel.Instance.PopupVisible = false;
        }
    }
}
