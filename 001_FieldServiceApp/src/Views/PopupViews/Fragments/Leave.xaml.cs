/*
 * Leave-entry fragment of the timesheet popup. It fills a picker from the shared view model's
 * leave list and copies the picked leave name and the editor's notes into that view model as the
 * user changes them.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FieldServiceApp.Views.PopupViews.Fragments
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Leave : ContentView
    {
        private readonly NewTimeSheetEntryViewModel _viewModel;

        public Leave(NewTimeSheetEntryViewModel newTimeSheetEntryViewModel)
        {
            InitializeComponent();

            // One instance serves as both the binding context and the target of the handlers
            // below, so bindings and handler writes reach the same object.
            BindingContext = _viewModel = newTimeSheetEntryViewModel;

            LeavePicker.Picker.Title = "Select leave type...";

            /* Data Bind */
            LeavePicker.Picker.ItemsSource = _viewModel.LeaveList;

            /* Watch for changed picker item */
            LeavePicker.Picker.SelectedIndexChanged += Picker_SelectedIndexChanged;
            Notes.Editor.TextChanged += Editor_TextChanged;
        }

        private void Editor_TextChanged(object sender, TextChangedEventArgs e)
        {
            _viewModel.Notes = Notes.Editor.Text;
        }

        private void Picker_SelectedIndexChanged(object sender, EventArgs e)
        {
            // An index of -1 means nothing is selected, so SelectedItem would be null.
            if (LeavePicker.Picker.SelectedIndex < 0)
            {
                return;
            }

            _viewModel.ItemName = LeavePicker.Picker.SelectedItem.ToString();

            // Choosing "Sick" clears Notes only in the view model. The editor's text is left as it
            // is, so the next keystroke copies it back.
            if (_viewModel.ItemName == "Sick")
            {
                _viewModel.Notes = string.Empty;
            }
        }
    }
}
