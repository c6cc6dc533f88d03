using System;
using System.Collections.ObjectModel;

namespace FieldServiceApp.Models
{
    /// <summary>
    /// A group of the events list: the events of a day (today, tomorrow) or of a period (later, overdue).
    /// </summary>
    public class EventsHeaderModel : ObservableCollection<EventsModel>
    {
        public DateTime Date { get; set; }

        /// <summary>
        /// Only whole dates match; a Date with a time part falls to Future or Overdue.
        /// </summary>
        public string Prefix =>
            Date == DateTime.Today ? "Today " :
            Date == DateTime.Today.AddDays(1) ? "Tomorrow " :
            Date > DateTime.Today ? "Future, from " : "Overdue, until ";

        public string ShortDate => Date.ToString("dd-MM-yyyy");
    }
}
