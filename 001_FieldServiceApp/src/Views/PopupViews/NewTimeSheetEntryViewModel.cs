/*
 * Backs a popup for entering leave or training time: it holds the chosen fragment view, the date
 * range, the half-day switches and the notes, and derives button colours, switch states and the
 * notes hint from them. Setters raise change notifications for the read-only properties that
 * depend on them, so bound controls refresh even though those getters store nothing. Start and end
 * dates are checked in their setters; a rejected value shows a message, keeps the stored date and
 * re-raises the notification so the control shows the old date again.
 */
using System;
using FieldServiceApp.Helpers;
using System.Collections.ObjectModel;
using Xamarin.Forms;
using FieldServiceApp.Views.PopupViews.Fragments;
using FieldServiceApp.Models.ViewModels;
using FieldServiceApp.Helpers.Sqlite.SqlModels.BusinessObjects.Major;

namespace FieldServiceApp.Views.PopupViews
{
    public class NewTimeSheetEntryViewModel: ViewModelBase
    {
        private ContentView _selectedContent;
        private DateTime _startDate;
        private DateTime _endDate;
        private string _notes;
        /// <summary>
        /// A field rather than a property, so no change notification is ever raised for it.
        /// </summary>
        public AutomatedTimesheet AutomatedTimesheet;

        public NewTimeSheetEntryViewModel()
        {
            AutomatedTimesheet = new AutomatedTimesheet();
            // Both dates start on today, so the range covers one day until the user changes it.
            _startDate = _endDate = DateTime.Today;
        }

        public ContentView SelectedContent
        {
            get
            {
                return _selectedContent;
            }
            set
            {
                _selectedContent = value;
                OnPropertyChanged("SelectedContent");
                // The button colours depend only on the selected view, so they are refreshed here.
                OnPropertyChanged("LeaveButtonColor");
                OnPropertyChanged("TrainingButtonColor");
            }
        }
        public Color LeaveButtonColor
        {
            get
            {
                // This calls GetType on the selected view, so SelectedContent must be set before
                // this is read. The Leave button is darkened whenever another view is shown, and
                // the Training getter below does the exact opposite.
                if (_selectedContent.GetType() != typeof(Leave))
                    return Color.DarkGray;
                return Color.Transparent;
            }
        }
        public Color TrainingButtonColor
        {
            get
            {
                if (_selectedContent.GetType() != typeof(Leave))
                    return Color.Transparent;
                return Color.DarkGray;
            }
        }
        public ObservableCollection<string> LeaveList
        {
            get
            {
                // A new collection is built on each read, so the four options stay fixed and edits
                // to a returned list are not kept.
                return new ObservableCollection<string>()
                { "Annual", "Leave in Lieu", "Compassionate", "Sick" };
            }
        }

        public Boolean MultipleDays
        {
            // Stored in EndDateVisible, so turning on multiple days is what shows the end date.
            get
            { return EndDateVisible; }
            set
            {
                EndDateVisible = value;
                OnPropertyChanged("MultipleDays");
                OnPropertyChanged("EndDateVisible");
                OnPropertyChanged("StartFullDaySwitchEnabled");
                OnPropertyChanged("StartFullDay");
                OnPropertyChanged("StartHalfDay");
            }
        }
        public Boolean StartHalfDay
        {
            get { return StartHalfDayVisible; }
            set
            {
                StartHalfDayVisible = value;
                // Example: with MultipleDays false, StartFullDay becomes true whatever the
                // half-day value is; with MultipleDays true, it copies the new half-day value.
                StartFullDay = !MultipleDays || StartHalfDay;
                OnPropertyChanged("StartHalfDayVisible");
                OnPropertyChanged("StartFullDaySwitchEnabled");
                OnPropertyChanged("StartFullDay");
            }
        }
        public Boolean StartHalfDayVisible
        {get; private set;}
        public Boolean EndDateVisible
        { get; private set; }
        public Boolean EndHalfDay
        {
            get { return EndHalfDayVisible; }
            set
            {
                EndHalfDayVisible = value;
                OnPropertyChanged("EndHalfDayVisible");
                OnPropertyChanged("EndFullDay");
                OnPropertyChanged("EndFullDaySwitchEnabled");
            }
        }
        public Boolean EndHalfDayVisible
        { get; private set; }
        public Boolean StartFullDaySwitchEnabled
        {
            // Disabled only when multiple days and the start half-day are both on.
            get { return !MultipleDays || !StartHalfDay; }
        }
        public Boolean StartFullDay
        {get;set;
        }
        /// <summary>
        /// EndFullDay and its switch state are both the negation of EndHalfDay, so they always
        /// agree.
        /// </summary>
        public Boolean EndFullDay
        { get { return !EndHalfDay; } }
        public Boolean EndFullDaySwitchEnabled
        { get { return !EndHalfDay; } }

        public string Notes
        {
            get
            {
                return _notes;
            }
            set
            {
                _notes = value;
                OnPropertyChanged("Notes");
                // ItemName raises no notification, so the placeholder is refreshed when the notes
                // change.
                OnPropertyChanged("NotesPlaceHolder");
            }
        }
        public string NotesPlaceHolder
        {
            get
            {
                // Exact, case-sensitive match: only the item named Sick gets the optional hint.
                if (ItemName == "Sick")
                    return "Notes(Optional but not required)";
                return "Notes(Required)";
                    }
        }
        public string EmployeeNr
        {get;set;}
        public string EmployeeName
        { get; set; }
        public DateTime StartDate
        {
            get
            {
                return _startDate;
            }
            set
            {
                // The limit includes the current time of day, so a date picked at midnight exactly
                // three months back falls below it and is refused.
                if (value < DateTime.Now.AddMonths(-3))
                {
                    Display.DisplayMessage("Not allowed", "Cannot backdate leave older then 3 months", "OK");
                    // Re-raising without storing makes the bound picker read back the unchanged
                    // date.
                    OnPropertyChanged("StartDate");
                    return;
                }
                if (value.DayOfWeek == DayOfWeek.Saturday || value.DayOfWeek == DayOfWeek.Sunday)
                {
                    Display.DisplayMessage("Attention!", "Selected day is in the weekend.\nDate has not been set.", "OK");
                    OnPropertyChanged("StartDate");
                    return;
                }
                // The end is moved before the start is stored, so the EndDate setter checks
                // against the old start. Example: start Monday 3, end Tuesday 4, new start
                // Thursday 6 sets the end to Thursday 6 first.
                if (EndDate < value)
                {
                    EndDate = value;
                }

                _startDate = value;
                OnPropertyChanged("StartDate");
            }
        }
        public DateTime EndDate
        {
            get
            {
                return _endDate;
            }
            set
            {
                // Equal dates pass, so a single-day range is allowed.
                if (value < _startDate)
                {
                    Display.DisplayMessage("incorrect end date", "End date cannot be older then start date", "OK");
                    OnPropertyChanged("EndDate");
                    return;
                }
                if (value.DayOfWeek == DayOfWeek.Saturday || value.DayOfWeek == DayOfWeek.Sunday)
                {
                    Display.DisplayMessage("Attention!", "Selected day is in the weekend.\nDate has not been set.", "OK");
                    OnPropertyChanged("EndDate");
                    return;
                }
                _endDate = value;
                OnPropertyChanged("EndDate");
            }
        }
        public string StartTime
        { get; set; }
        public string EndTime
        { get; set; }
        public string LastModDateTime
        { get; set; }
        public string LastModBy
        { get; set; }
        public string LastModByID
        { get; set; }
        /// <summary>
        /// Read by NotesPlaceHolder, but setting it alone does not refresh the hint.
        /// </summary>
        public string ItemName
        { get; set; }
    }
}
