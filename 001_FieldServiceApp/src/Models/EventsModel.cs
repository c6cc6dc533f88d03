namespace FieldServiceApp.Models
{
    /// <summary>
    /// A row of the events list: the captions (Label1..5) and values of one record.
    /// </summary>
    public class EventsModel
    {
        public string Header { get; set; }
        public string Label1 { get; set; }
        public string Title { get; set; }
        public string Label2 { get; set; }
        public string Description { get; set; }
        public string Label3 { get; set; }
        public string Location { get; set; }
        public string Label4 { get; set; }
        public string Type { get; set; }
        public string Label5 { get; set; }
        /// <summary>
        /// Date is text, so sorting by it is ordinal, not chronological.
        /// </summary>
        public string Date { get; set; }
        /// <summary>
        /// BusObId and BusObRecId together locate the stored record.
        /// </summary>
        public string BusObId { get; set; }
        public string BusObRecId { get; set; }
    }
}
