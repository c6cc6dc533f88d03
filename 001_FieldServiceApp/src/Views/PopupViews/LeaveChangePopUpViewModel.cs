/*
 * Wraps an AutomatedTimesheet for a leave popup, showing its date and whether the leave covers a
 * full day or half of it. Full day, morning and afternoon are not kept as flags. They are read
 * from, and written as, the timesheet's start and end times: 8:00–16:30, 8:00–12:00 or
 * 12:30–16:30. Changing HalfDay also raises notifications for the DayPart properties, so bound
 * controls re-read them.
 */
using System;
using FieldServiceApp.Helpers.Sqlite;
using FieldServiceApp.Helpers.Sqlite.SqlModels.BusinessObjects.Major;
using FieldServiceApp.Models.ViewModels;

namespace FieldServiceApp.Views.PopupViews
{
    public class LeaveChangePopUpViewModel : ViewModelBase
    {
        public AutomatedTimesheet AutomatedTimesheet;

        public LeaveChangePopUpViewModel(AutomatedTimesheet automatedTimesheet)
        {
            AutomatedTimesheet = automatedTimesheet;
            // A timesheet that does not start at hour 8 and end at hour 16 counts as half day. A
            // full day goes through the setter, which snaps the times to 8:00–16:30 on the start
            // date.
            HalfDay = AutomatedTimesheet.StartTime.Hour != 8 || AutomatedTimesheet.EndTime.Hour != 16;
        }
        
        public DateTime Date
        {
            get => AutomatedTimesheet.Date;
            set
            {
                AutomatedTimesheet.Date = value;
                OnPropertyChanged(nameof(Date));
            }
        }
        
        private bool _halfDay;
        public bool HalfDay
        {
            get => _halfDay;
            set
            {
                _halfDay = value;
                if (!value)
                {
                    AutomatedTimesheet.StartTime =
                        new DateTime(AutomatedTimesheet.StartTime.Year, AutomatedTimesheet.StartTime.Month, AutomatedTimesheet.StartTime.Day, 8, 0, 0);
                    // Takes its date from StartTime, which was already rewritten above, so both
                    // ends fall on the same day.
                    AutomatedTimesheet.EndTime = new DateTime(AutomatedTimesheet.StartTime.Year,
                        AutomatedTimesheet.StartTime.Month, AutomatedTimesheet.StartTime.Day, 16, 30, 0);
                }
                OnPropertyChanged(nameof(HalfDay));
                OnPropertyChanged(nameof(DayPart));
                OnPropertyChanged(nameof(DayPartEnabled));
                OnPropertyChanged(nameof(DayPartVisible));
            }
        }

        public bool DayPartVisible => HalfDay;

        public bool DayPart
        {
            // True means afternoon. Turning HalfDay on from 8:00–16:30 keeps those times, so this
            // reads false (morning) until DayPart is set.
            get => HalfDay && AutomatedTimesheet.StartTime.Hour != 8;
            set
            {
                // Each branch keeps the start date and replaces only the time of day. EndTime
                // takes its date from the StartTime just written.
                if (value)
                {
                    AutomatedTimesheet.StartTime =
                        new DateTime(AutomatedTimesheet.StartTime.Year, AutomatedTimesheet.StartTime.Month,
                            AutomatedTimesheet.StartTime.Day, 12, 30, 0);
                    AutomatedTimesheet.EndTime = new DateTime(
                        AutomatedTimesheet.StartTime.Year, AutomatedTimesheet.StartTime.Month,
                        AutomatedTimesheet.StartTime.Day, 16, 30, 0);
                }
                else
                {
                    AutomatedTimesheet.StartTime =
                        new DateTime(AutomatedTimesheet.StartTime.Year, AutomatedTimesheet.StartTime.Month,
                            AutomatedTimesheet.StartTime.Day, 8, 0, 0);
                    AutomatedTimesheet.EndTime = new DateTime(
                        AutomatedTimesheet.StartTime.Year, AutomatedTimesheet.StartTime.Month,
                        AutomatedTimesheet.StartTime.Day, 12, 0, 0);
                }

            }
        }
        public bool DayPartEnabled => HalfDay;
    }
}
