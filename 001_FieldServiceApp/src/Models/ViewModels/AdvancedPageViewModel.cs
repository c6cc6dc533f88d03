/*
 * Holds the state of the time sheet calendar: the entries per day, the month shown and the tapped
 * day, each raised through OnPropertyChanged when set. The swipe commands move the shown month one
 * step either way or back to today, and a day tap selects that date.
 */
using System;
using System.Globalization;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Plugin.Calendar.Models;

namespace FieldServiceApp.Models.ViewModels
{
    /// <summary>
    /// View model of the time sheet calendar.
    /// </summary>
    public class AdvancedPageViewModel : ViewModelBase
    {
        private EventCollection _events = new EventCollection();
        private DateTime _monthYear = DateTime.Today;
        private DateTime _selectedDate = DateTime.Today;

        public AdvancedPageViewModel()
        {
            // StaticData.ActiveServiceInfo must be set before construction. A null or unknown
            // culture name makes GetCultureInfo throw.
            Culture = CultureInfo.GetCultureInfo(StaticData.ActiveServiceInfo.CsmCulture);
        }

        public CultureInfo Culture { get; }

        /// <summary>
        /// The time sheet entries per day.
        /// </summary>
        public EventCollection Events
        {
            get => _events;
            set => OnPropertyChanged(ref _events, value);
        }

        /// <summary>
        /// The month shown.
        /// </summary>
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

        /// <summary>
        /// Each read of these command properties builds a new Command, so every binding gets its
        /// own instance.
        /// </summary>
        public ICommand DayTappedCommand => new Command<DateTime>(date => SelectedDate = date);
        /// <summary>
        /// AddMonths clamps the day. For example, if MonthYear starts on 31 January, one swipe
        /// gives 28 or 29 February, and later swipes keep that smaller day.
        /// </summary>
        public ICommand SwipeLeftCommand => new Command(() => MonthYear = MonthYear.AddMonths(1));
        public ICommand SwipeRightCommand => new Command(() => MonthYear = MonthYear.AddMonths(-1));
        /// <summary>
        /// Swiping up returns to the current month and leaves SelectedDate as it was.
        /// </summary>
        public ICommand SwipeUpCommand => new Command(() => MonthYear = DateTime.Today);
    }
}
