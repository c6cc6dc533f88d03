using System;
using System.Globalization;
using Xamarin.Forms;

namespace FieldServiceApp.Models
{
    /// <summary>
    /// A row of the main screen list.
    /// </summary>
    public class MainScreenItemModel
    {
        /// <summary>
        /// May hold several lines separated by newlines: customer, branch and owner.
        /// </summary>
        public string Label1 { get; set; }
        /// <summary>
        /// DateTime default marks "no date" and sorts before every real date.
        /// </summary>
        public DateTime Label2 { get; set; }
        public string Label3 { get; set; }
        public string Label4 { get; set; }
        public string Label5 { get; set; }
        /// <summary>
        /// Holds the billable line and the description, joined by a newline.
        /// </summary>
        public string Label6 { get; set; }

        /// <summary>
        /// <see cref="Label2"/> as shown, in the culture of the server; empty when there is no date.
        /// </summary>
        public string Label2String => Label2 == default(DateTime) ? string.Empty : Label2.ToString(CultureInfo.GetCultureInfo(StaticData.ActiveServiceInfo.CsmCulture));

        public ImageSource Icon { get; set; }
        public string BusObRecId { get; set; }
        public string BusObPublicId { get; set; }
        public string BusObId { get; set; }
        public string AssignedToID { get; set; }
        public string Status { get; set; }
    }
}
