/*
 * Runs the training entry form, writing a date, start time, end time, item name and notes into the
 * shared view model's AutomatedTimesheet. The constructor presets the pickers, seeds the timesheet
 * from them, then attaches handlers so later picker or editor changes keep it current. Start and
 * end times are always rebuilt together from the chosen date plus the hour and minute pickers, and
 * an end earlier than the start is pulled back to match it.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FieldServiceApp.Views.PopupViews.Fragments
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Training
    {
        /// <summary>
        /// Shared view model, also the BindingContext; every handler writes into its
        /// AutomatedTimesheet.
        /// </summary>
        private NewTimeSheetEntryViewModel _viewModel;

        public Training(NewTimeSheetEntryViewModel newTimeSheetEntryViewModel)
        {
            InitializeComponent();
            BindingContext = _viewModel = newTimeSheetEntryViewModel;
            TrainingDate.DatePicker.Date = DateTime.Today;
            // The date picker rejects dates more than three months before today.
            TrainingDate.DatePicker.MinimumDate = DateTime.Today.AddMonths(-3);
            StartTime.HourPicker.SelectedItem = 12;
            StartTime.MinutePicker.SelectedItem = "00";
            EndTime.HourPicker.SelectedItem = 12;
            EndTime.MinutePicker.SelectedItem = "00";
            TrainingDate.DatePicker.DateSelected += DatePicker_DateSelected;
            StartTime.HourPicker.SelectedIndexChanged += Picker_SelectedIndexChanged;
            StartTime.MinutePicker.SelectedIndexChanged += Picker_SelectedIndexChanged;
            EndTime.HourPicker.SelectedIndexChanged += Picker_SelectedIndexChanged;
            EndTime.MinutePicker.SelectedIndexChanged += Picker_SelectedIndexChanged;
            // The timesheet is seeded here because the handlers are attached after the presets and
            // do not fire for them; the presets give 12:00 to 12:00 on today.
            _viewModel.AutomatedTimesheet.Date = TrainingDate.DatePicker.Date;
            // Hour items are cast straight to int while minute items are parsed from text, so "00"
            // becomes 0.
            _viewModel.AutomatedTimesheet.StartTime = new DateTime(TrainingDate.DatePicker.Date.Year, TrainingDate.DatePicker.Date.Month, TrainingDate.DatePicker.Date.Day, (int) StartTime.HourPicker.SelectedItem, int.Parse(StartTime.MinutePicker.SelectedItem.ToString()), 0);
            _viewModel.AutomatedTimesheet.EndTime = new DateTime(TrainingDate.DatePicker.Date.Year, TrainingDate.DatePicker.Date.Month, TrainingDate.DatePicker.Date.Day, (int) EndTime.HourPicker.SelectedItem, int.Parse(EndTime.MinutePicker.SelectedItem.ToString()), 0);
            _viewModel.AutomatedTimesheet.ItemName = "Training";
            Notes.Editor.TextChanged+= Editor_TextChanged;

        }

        private void Editor_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Notes are copied on every text change.
            _viewModel.AutomatedTimesheet.Notes = Notes.Editor.Text;
        }


        /// <summary>
        /// Shared by all four time pickers and called by the date handler.
        /// </summary>
        void Picker_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                _viewModel.AutomatedTimesheet.StartTime = new DateTime(TrainingDate.DatePicker.Date.Year,TrainingDate.DatePicker.Date.Month,TrainingDate.DatePicker.Date.Day, (int) StartTime.HourPicker.SelectedItem, int.Parse(StartTime.MinutePicker.SelectedItem.ToString()), 0);
                _viewModel.AutomatedTimesheet.EndTime = new DateTime(TrainingDate.DatePicker.Date.Year, TrainingDate.DatePicker.Date.Month, TrainingDate.DatePicker.Date.Day, (int)EndTime.HourPicker.SelectedItem, int.Parse(EndTime.MinutePicker.SelectedItem.ToString()), 0);
                // Example: start 13:30 and end 12:00 puts the end earlier, so the end pickers are
                // set to 13 and "30"; that index change re-enters this handler, which then stores
                // 13:30 for both.
                if (_viewModel.AutomatedTimesheet.EndTime<_viewModel.AutomatedTimesheet.StartTime)
                {
                    EndTime.HourPicker.SelectedItem = StartTime.HourPicker.SelectedItem;
                    EndTime.MinutePicker.SelectedItem = StartTime.MinutePicker.SelectedItem;
                }

            }
            catch (Exception exception)
            {
                // The exception is logged and then rethrown unchanged.
                Console.WriteLine(exception);
                throw;
            }
        }

        void DatePicker_DateSelected(object sender, EventArgs e)
        {
            try
            {
                _viewModel.AutomatedTimesheet.Date = TrainingDate.DatePicker.Date;
                // Rebuilds both times so they move onto the newly chosen day.
                Picker_SelectedIndexChanged(sender, e);
            }
            catch (Exception exception)
            {
                Console.WriteLine(exception);
                throw;
            }
        }
    }
}
