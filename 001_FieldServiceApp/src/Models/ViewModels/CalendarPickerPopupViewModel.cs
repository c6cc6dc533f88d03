/*
 * Holds the month shown and the date picked in a popup calendar limited to one year on each side
 * of today. Both commands first raise Closed with the result, the success result carrying
 * SelectedDate, then pop the top popup, so handlers run before the popup is removed.
 */
using System;
using System.Windows.Input;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace FieldServiceApp.Models.ViewModels
{
    /// <summary>
    /// View model of the calendar picker popup: the chosen date is handed to <see cref="Closed"/>.
    /// </summary>
    public class CalendarPickerPopupViewModel : ViewModelBase
    {
        private DateTime _monthYear = DateTime.Today;
        private DateTime _selectedDate = DateTime.Today;

        public event Action<CalendarPickerResult> Closed;

        /// <summary>
        /// The range is computed at each read, so it moves if the popup stays open past midnight.
        /// </summary>
        public DateTime MinimumDate => DateTime.Today.AddYears(-1);
        public DateTime MaximumDate => DateTime.Today.AddYears(1);

        public DateTime MonthYear
        {
            get => _monthYear;
            set => OnPropertyChanged(ref _monthYear, value);
        }

        public DateTime SelectedDate
        {
            get => _selectedDate;
            set => OnPropertyChanged(ref _selectedDate, value);
        }

        public ICommand SuccessCommand => new Command(async () =>
        {
            Closed?.Invoke(new CalendarPickerResult { IsSuccess = true, SelectedDate = SelectedDate });
            await PopupNavigation.Instance.PopAsync();
        });

        public ICommand CancelCommand => new Command(async () =>
        {
            // The cancel result sets only IsSuccess, so callers must check it before reading the
            // date.
            Closed?.Invoke(new CalendarPickerResult { IsSuccess = false });
            await PopupNavigation.Instance.PopAsync();
        });
    }
}
