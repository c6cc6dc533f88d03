/*
 * Routes menu choices from the master page's list into the root view model, setting its parent
 * page from the chosen item's target type and then closing the menu pane; the latest instance is
 * kept in a static field.
 */
using FieldServiceApp.Models.MasterPageMenuItems;
using FieldServiceApp.Models.ViewModels;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FieldServiceApp.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Menu : MasterDetailPage
    {
        public static Menu Instance;

        public Menu()
        {
            InitializeComponent();

            MasterPage.Instance.MenuList.ItemSelected += OnItemSelected;
            Instance = this;
        }

        public void OnItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            var itemSelected = e.SelectedItem as MasterPageItem;

            ((ListView)sender).SelectedItem = null;

            if (itemSelected == null)
                return;

            RootPageViewModel.Instance.ParentPage = itemSelected.TargetType;

            this.IsPresented = false;
        }
    }
}
