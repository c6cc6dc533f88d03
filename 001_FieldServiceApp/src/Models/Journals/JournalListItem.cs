/*
 * Holds one journal entry for a list view, and turns its creation time into a two-line "time, then
 * date" string whose year takes four digits off phones and two on phones.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace FieldServiceApp.Models.Journals
{
    public class JournalListItem
    {
        public string BusObRecID { get; set; }
        public DateTime CreatedDateTime { get; set; }
        public string CreatedBy { get; set; }
        public string Details { get; set; }

        public string CreatedDateTimeString
        {
	        get
	        {
		        // Under an English culture, 14:05 gives "02:05 PM" on the first line; the date
		        // line follows after the embedded newline.
		        return Device.Idiom != TargetIdiom.Phone
			        ? CreatedDateTime.ToString("hh:mm tt\ndd/MM/yyyy", CultureInfo.CurrentCulture)
			        : CreatedDateTime.ToString("hh:mm tt\ndd/MM/yy", CultureInfo.CurrentCulture);
            }
        }
			
        public string JournalTypeName { get; set; }
    }
}
