using System;

namespace FieldServiceApp.Models
{
    /// <summary>
    /// The answer of the calendar picker popup.
    /// </summary>
    public class CalendarPickerResult
    {
        /// <summary>
        /// SelectedDate has meaning only when IsSuccess is true.
        /// </summary>
        public bool IsSuccess { get; set; }
        public DateTime SelectedDate { get; set; }
    }
}
