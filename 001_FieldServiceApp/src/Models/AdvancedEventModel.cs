using System;

namespace FieldServiceApp.Models
{
    /// <summary>
    /// A time sheet entry shown as an event of the time sheet calendar.
    /// </summary>
    public class AdvancedEventModel
    {
        public string Name { get; set; }
        public string Description { get; set; }
        /// <summary>
        /// Each ...Visible flag pairs with the property before it. Nothing here derives the flag
        /// from the text, so it is set on its own.
        /// </summary>
        public bool DescriptionVisible { get; set; }
        public DateTime Starting { get; set; }
        public DateTime Ending { get; set; }
        public bool EndingVisible { get; set; }
        public string BusObRecId { get; set; }
        public string CallID { get; set; }
        public bool CallIDVisible { get; set; }
        public string Customer { get; set; }
        public bool CustomerVisible { get; set; }
    }
}
